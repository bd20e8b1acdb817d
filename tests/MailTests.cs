/*
 * Tests MailManager and Report's email jobs against a real SMTP listener. SmtpServerFixture starts
 * one Python aiosmtpd server for the whole class, storing each received message in a fresh
 * Maildir. The constructor waits until the port accepts connections, so no test sends before the
 * server listens. Each test uses its own subject, finds its message by that subject and
 * base64-decodes parts from it. The Report cases borrow the template, the sample report, PDF text
 * extraction and console capture from ReportTests.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using eReceiptReports;
using Mail;
using Xunit;

namespace Tests
{
    public sealed class SmtpServerFixture : IDisposable
    {
        public const int Port = 2525;
        /// <summary>
        /// A new directory name per fixture keeps messages from earlier runs out of Message's
        /// search.
        /// </summary>
        private readonly string mailbox = Path.GetFullPath("mailbox-" + Guid.NewGuid().ToString("N"));
        private readonly Process server;

        public SmtpServerFixture()
        {
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l localhost:" + Port + " -c aiosmtpd.handlers.Mailbox " + mailbox) { UseShellExecute = false });
            // The port is tried up to 101 times with 100 ms pauses, about ten seconds. When tries
            // reaches 100 the exception filter no longer matches, so the last SocketException
            // escapes and fails the fixture.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    new TcpClient("localhost", Port).Close();
                    return;
                }
                catch (SocketException) when (tries < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Single throws unless exactly one stored message contains the subject, which is why
        /// subjects must be unique per test. CRLF becomes LF so that Part can look for "\n\n".
        /// </summary>
        public string Message(string subject)
        {
            return Directory.GetFiles(Path.Combine(mailbox, "new")).Select(File.ReadAllText).Single(message => message.Contains("Subject: " + subject)).Replace("\r\n", "\n");
        }

        /// <summary>
        /// Finds the first exact, case-sensitive match of header, skips to the blank line that ends
        /// that part's headers, and base64-decodes up to the next boundary line. A header that is
        /// not found gives -1, and the next IndexOf throws.
        /// </summary>
        public static byte[] Part(string message, string header)
        {
            int part = message.IndexOf(header);
            int start = message.IndexOf("\n\n", part) + 2;
            return Convert.FromBase64String(message.Substring(start, message.IndexOf("\n--", start) - start));
        }

        public void Dispose()
        {
            // WaitForExit makes sure the killed server is gone, so the fixed port is released.
            server.Kill();
            server.WaitForExit();
        }
    }

    public class MailTests : IClassFixture<SmtpServerFixture>
    {
        private readonly SmtpServerFixture smtp;

        public MailTests(SmtpServerFixture smtp)
        {
            this.smtp = smtp;
        }

        private static Report EmailingReport(string subject)
        {
            Report report = ReportTests.NewReport();
            // UseTLS is left false and the credentials empty, which the local server accepts. The
            // settings are saved through Report so that RunReport's email step reads them back.
            report.SetMailServerSettings(new MailConfig { MailServer = "localhost", MailUser = "", MailPassword = "", Port = SmtpServerFixture.Port, Email = "shop@example.com" });
            report.TempStorageFolder = Directory.CreateDirectory("temp").FullName;
            report.EmailAddress = "customer@example.com";
            report.Subject = subject;
            report.MessageBody = "Thank you for shopping";
            report.CompanyName = "Corner Shop";
            return report;
        }

        [Fact]
        public void SendMessage_ToSeveralRecipientsAsHtmlWithAttachment()
        {
            MailManager manager = new MailManager("", "", "localhost", "shop@example.com", SmtpServerFixture.Port, false);
            // Part later looks for "filename=Receipt.xml", the bare file name taken from this full
            // path.
            manager.Attachments.Add(Path.GetFullPath(ReportTests.Template));
            manager.SendMessage(new ArrayList { "a@example.com", "b@example.com" }, "Html list", "<b>Hello</b>", true);
            string message = smtp.Message("Html list");
            Assert.Matches("To: .*a@example.com.*b@example.com", message);
            Assert.Contains("<b>Hello</b>", Encoding.UTF8.GetString(SmtpServerFixture.Part(message, "content-type: text/html")));
            Assert.Equal(File.ReadAllBytes(ReportTests.Template), SmtpServerFixture.Part(message, "filename=" + ReportTests.Template));
        }

        [Fact]
        public void SendMessage_MissingAttachmentFailsWithInnerException()
        {
            MailManager manager = new MailManager("", "", "localhost", "shop@example.com", SmtpServerFixture.Port, false);
            manager.Attachments.Add(Path.GetFullPath("missing.pdf"));
            // The three-argument overload takes one address string. A missing attachment file must
            // come back as a plain Exception with the method-name prefix, with the cause in
            // InnerException.
            Exception ex = Assert.Throws<Exception>(() => manager.SendMessage("a@example.com", "Missing", "body"));
            Assert.StartsWith("MailManager.SendMessage:", ex.Message);
            Assert.NotNull(ex.InnerException);
        }

        [Fact]
        public void RunReport_EmailSendsRenderedReceipt()
        {
            EmailingReport("Receipt by email").RunReport(ReportTests.Template, true, "Receipt", Report.OutputOption.Email);
            string message = smtp.Message("Receipt by email");
            // The display name may or may not be quoted, so the pattern makes the quotes optional.
            Assert.Matches("From: \"?Corner Shop\"? <shop@example.com>", message);
            Assert.Contains("To: customer@example.com", message);
            Assert.Contains("Thank you for shopping", Encoding.UTF8.GetString(SmtpServerFixture.Part(message, "content-type: text/plain")));
            // The attached receipt.pdf is written to disk because pdftotext reads a file.
            File.WriteAllBytes("emailed.pdf", SmtpServerFixture.Part(message, "filename=receipt.pdf"));
            Assert.Contains("Receipt 1234", ReportTests.PdfText(Path.GetFullPath("emailed.pdf")));
        }

        [Fact]
        public void RunReport_PrintAndEmailDoesBoth()
        {
            // The printed page is read from the console while the same call also sends the mail.
            string printed = ReportTests.CapturedOutput(() => EmailingReport("Printed and emailed").RunReport(ReportTests.Template, true, "Receipt", Report.OutputOption.PrintAndEmail));
            Assert.Contains("Receipt 1234", printed);
            Assert.Contains("To: customer@example.com", smtp.Message("Printed and emailed"));
        }

        [Fact]
        public void RunReport_EmailWithoutAddressFails()
        {
            Report report = EmailingReport("No address");
            // An empty address makes EmailReceipt fail. RunReport wraps that error in its own
            // prefix, which gives the nested message checked below.
            report.EmailAddress = "";
            Exception ex = Assert.Throws<Exception>(() => report.RunReport(ReportTests.Template, true, "Receipt", Report.OutputOption.Email));
            Assert.StartsWith("[eReceiptReports]Report.RunReport:  [eReceiptReports]Report.EmailReceipt:", ex.Message);
        }
    }
}

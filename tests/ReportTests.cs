/*
 * Tests Report's template jobs against Receipt.xml in the working directory and supplies helpers
 * to the mail tests. NewReport builds a report with fixed field values, PdfText extracts a PDF's
 * text with pdftotext, and CapturedOutput collects what a job writes to the console. Parallel runs
 * are turned off for the whole assembly. Otherwise the process-wide Console.Out swap, the shared
 * files and the shared mail settings could mix between tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using eReceiptReports;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ReportTests
    {
        public const string Template = "Receipt.xml";

        public static Report NewReport()
        {
            // ReceiptID 1234 is what tests look for as "Receipt 1234", and OtherFieldName "Table"
            // as "Table:".
            return new Report { ReceiptID = 1234, DSN = "Server=localhost", LogoFilename = "logo.png", OtherFieldName = "Table" };
        }

        public static string PdfText(string path)
        {
            // The "-" argument makes pdftotext write the text to stdout, and the path is quoted so
            // spaces survive. ReadToEnd runs before WaitForExit so that a full output pipe cannot
            // block the child process.
            using (Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + path + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string text = pdftotext.StandardOutput.ReadToEnd();
                pdftotext.WaitForExit();
                return text;
            }
        }

        public static string CapturedOutput(Action action)
        {
            // The previous writer is restored in finally, so a failing action does not leave later
            // tests writing into this StringWriter.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void GetReportName_ReadsTemplateNameAndWrapsLoadErrors()
        {
            Report report = new Report();
            Assert.Equal("Sales Receipt", report.GetReportName(Template));
            // Assert.Throws needs the exact type, so a load failure must come back as a plain
            // Exception carrying the method prefix, not as the original error type.
            Exception ex = Assert.Throws<Exception>(() => report.GetReportName("missing.xml"));
            Assert.StartsWith("[eReceiptReports]Report.GetReportName:", ex.Message);
        }

        [Fact]
        public void CreatePDF_WritesVariablesTaxExemptionAndVoid()
        {
            Report report = NewReport();
            report.IsTaxExempt = true;
            report.PrintVoid = true;
            string pdf = Path.GetFullPath("created.pdf");
            report.CreatePDF(Template, pdf, true);
            string text = PdfText(pdf);
            // PrintVoid must make VOID the very first text of the PDF. Tax exemption appears as
            // the "Hide tax" flag, while the discount flag stays false.
            Assert.StartsWith("VOID", text);
            Assert.Contains("Receipt 1234", text);
            Assert.Contains("Logo: logo.png", text);
            Assert.Contains("Hide tax: true", text);
            Assert.Contains("Hide discount: false", text);
            Assert.Contains("Table:", text);
            // A second export with IsTaxExempt false checks that the flag does not stay set from
            // the previous run.
            report.IsTaxExempt = false;
            report.CreatePDF(Template, pdf, true);
            Assert.Contains("Hide tax: false", PdfText(pdf));
        }

        [Fact]
        public void CreatePDF_TemplateWithoutVariableFails()
        {
            // Copies the template without the line naming the otherFieldName variable. CreatePDF
            // must then fail with its prefixed message instead of rendering.
            File.WriteAllLines("NoOtherField.xml", File.ReadAllLines(Template).Where(line => !line.Contains("\"otherFieldName\"")));
            Exception ex = Assert.Throws<Exception>(() => NewReport().CreatePDF("NoOtherField.xml", Path.GetFullPath("none.pdf"), true));
            Assert.StartsWith("[eReceiptReports]Report.CreatePDF:", ex.Message);
        }

        [Fact]
        public void RunReport_PrintWritesRenderedReceipt()
        {
            string printed = CapturedOutput(() => NewReport().RunReport(Template, true, "Receipt", Report.OutputOption.Print));
            Assert.Contains("Receipt 1234", printed);
            Assert.Contains("Table:", printed);
        }

        [Fact]
        public void RunReport_PreviewOpensViewerTitledWithReportTitle()
        {
            // Preview leaves the viewer open, and the test finds it by the title passed to
            // RunReport. Closing it keeps it out of later OpenForms lookups.
            NewReport().RunReport(Template, true, "Receipt 1234 preview", Report.OutputOption.Preview);
            Form viewer = Application.OpenForms.Cast<Form>().Single(form => form.Text == "Receipt 1234 preview");
            Assert.True(viewer.Visible);
            viewer.Close();
        }

        [Fact]
        public void MailServerSettings_RoundTripThroughConfig()
        {
            Report report = new Report();
            // Every field written by SetMailServerSettings, the password included, must come back
            // unchanged from GetMailServerSettings.
            report.SetMailServerSettings(new MailConfig { MailServer = "smtp.local", MailUser = "clerk", MailPassword = "secret", Port = 2525, UseTLS = true, Email = "shop@example.com" });
            MailConfig saved = report.GetMailServerSettings();
            Assert.Equal("smtp.local", saved.MailServer);
            Assert.Equal("clerk", saved.MailUser);
            Assert.Equal("secret", saved.MailPassword);
            Assert.Equal(2525, saved.Port);
            Assert.True(saved.UseTLS);
            Assert.Equal("shop@example.com", saved.Email);
        }

        [Fact]
        public void Recipient_InteropRepresentation()
        {
            // A recipient given only an address puts it in Name, leaves Address null and gets
            // class 1 (To). With a display name, Name holds the name and Address the address, and
            // CC gives class 2.
            var bare = new Recipient("a@example.com").GetInteropRepresentation();
            Assert.Equal("a@example.com", bare.Name);
            Assert.Null(bare.Address);
            Assert.Equal(1, bare.RecipientClass);
            var named = new Recipient("b@example.com", "Bea", MapiMailMessage.RecipientType.CC).GetInteropRepresentation();
            Assert.Equal("Bea", named.Name);
            Assert.Equal("b@example.com", named.Address);
            Assert.Equal(2, named.RecipientClass);
        }
    }
}

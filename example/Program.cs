/*
 * A command-line host for eReceiptReports. Main passes the arguments to Run, which chooses a job
 * by the first word. For receipt jobs, SampleReport builds a Report from fixed shop data plus the
 * trailing options, and one Report method is called on it. The settings job writes and reads mail
 * settings through Report. The send job builds a MailManager from those saved settings. Any
 * exception ends the process with exit code 1; a missing argument prints the usage text instead of
 * the exception message.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using eReceiptReports;

namespace Example
{
    /// <summary>
    /// Does a point-of-sale host's part: creates Report, sets its properties and calls one job.
    /// </summary>
    public static class Program
    {
        private const string Usage = @"usage:
  name TEMPLATE
  pdf TEMPLATE DEST RECEIPTID [void] [taxexempt]
  print|preview|email|printandemail TEMPLATE RECEIPTID [EMAILADDRESS] [void] [taxexempt]
  settings [SERVER PORT EMAIL [USER PASSWORD USETLS]]
  version PRODUCTID
  send TO[,TO...] SUBJECT BODY [ATTACHMENT]";

        [STAThread]
        public static int Main(string[] args)
        {
            try
            {
                Run(args);
                return 0;
            }
            catch (Exception ex)
            {
                // A missing argument shows up as IndexOutOfRangeException from args[n], so it
                // prints the usage. For example, "pdf t.xml" fails at args[3]. An unknown command
                // also prints the usage, as the ArgumentException message from the default case.
                Console.Error.WriteLine(ex is IndexOutOfRangeException ? Usage : ex.Message);
                return 1;
            }
        }

        private static Report SampleReport(string receiptID, string[] options)
        {
            return new Report
            {
                ReceiptID = Convert.ToInt32(receiptID),
                PrintVoid = options.Contains("void"),
                IsTaxExempt = options.Contains("taxexempt"),
                EmailAddress = options.FirstOrDefault(option => option != "void" && option != "taxexempt"),
                DSN = "Data Source=localhost;Initial Catalog=POS;Integrated Security=True",
                LogoFilename = "logo.png",
                CompanyName = "Corner Shop",
                OtherFieldName = "Table",
                Subject = "Your receipt",
                MessageBody = "Thank you for shopping with us.",
                TempStorageFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "eReceipts")).FullName
            };
        }

        private static void Run(string[] args)
        {
            // With no arguments the empty string falls through to the default case and the usage.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "name":
                    Console.WriteLine(new Report().GetReportName(args[1]));
                    break;
                case "pdf":
                    // Argument order is TEMPLATE, DEST, RECEIPTID, so the options start at index
                    // 4.
                    SampleReport(args[3], args.Skip(4).ToArray()).CreatePDF(args[1], args[2], true);
                    Console.WriteLine("Wrote " + args[2]);
                    break;
                case "print":
                case "preview":
                case "email":
                case "printandemail":
                    // Enum.Parse with ignoreCase true maps the command word to the OutputOption
                    // member of the same name, e.g. "printandemail" to PrintAndEmail. The case
                    // labels keep every other word out.
                    Report.OutputOption output = (Report.OutputOption)Enum.Parse(typeof(Report.OutputOption), args[0], true);
                    SampleReport(args[2], args.Skip(3).ToArray()).RunReport(args[1], true, "Receipt " + args[2], output);
                    // Application.Run on the most recently opened form, taken to be the preview
                    // viewer, keeps a message loop going until that form is closed.
                    if (output == Report.OutputOption.Preview)
                        Application.Run(Application.OpenForms[Application.OpenForms.Count - 1]);
                    break;
                case "settings":
                    // With only "settings" the saved values are just read back. Writing needs
                    // SERVER, PORT and EMAIL; USER and PASSWORD default to "" and USETLS to false.
                    // Convert.ToBoolean accepts "true" or "false" in any case and throws on
                    // anything else.
                    if (args.Length > 1)
                        new Report().SetMailServerSettings(new MailConfig { MailServer = args[1], Port = Convert.ToInt32(args[2]), Email = args[3], MailUser = args.Length > 4 ? args[4] : "", MailPassword = args.Length > 5 ? args[5] : "", UseTLS = args.Length > 6 && Convert.ToBoolean(args[6]) });
                    MailConfig mailConfig = new Report().GetMailServerSettings();
                    Console.WriteLine("server {0}, port {1}, email {2}, user {3}, TLS {4}", mailConfig.MailServer, mailConfig.Port, mailConfig.Email, mailConfig.MailUser, mailConfig.UseTLS);
                    break;
                case "version":
                    Console.WriteLine(new CALBETORSoftwareUpdate().GetLatestSoftwareVersion(Convert.ToInt32(args[1])));
                    break;
                case "send":
                    MailConfig saved = new Report().GetMailServerSettings();
                    // Recipients are split on commas without trimming, so "a@x, b@y" keeps a
                    // leading space on the second address. The last SendMessage argument is false,
                    // whereas the mail test passes true to get a text/html part.
                    Mail.MailManager manager = new Mail.MailManager(saved.MailUser, saved.MailPassword, saved.MailServer, saved.Email, saved.Port, saved.UseTLS);
                    if (args.Length > 4)
                        manager.Attachments.Add(args[4]);
                    manager.SendMessage(new ArrayList(args[1].Split(',')), args[2], args[3], false);
                    Console.WriteLine("Sent");
                    break;
                default:
                    throw new ArgumentException(Usage);
            }
        }
    }
}

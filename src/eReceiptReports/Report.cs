/*
 * Produces receipts from report definition files: InitReport loads a file, points its first
 * database at DSN, fills variables from the properties and may add a VOID watermark, then
 * RunReport previews, prints or emails it, while CreatePDF exports it to a path. Callers set the
 * properties first, because they are read only when a report is built or sent. Mail server
 * settings live in the appSettings of this assembly's own config file, read through GetConfigValue
 * and written by SetMailServerSettings. Each public operation rethrows failures as a plain
 * Exception carrying only the inner message behind a method-name prefix.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Runtime.InteropServices;

using System.IO;

using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Components;


namespace eReceiptReports
{
    /// <summary>
    /// AutoDual gives COM callers a generated dual interface built from the public members.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Report
    {
        /// <summary>
        /// The values are fixed numbers, so COM callers can pass integers; any other number matches
        /// no case in RunReport and nothing is output.
        /// </summary>
        public enum OutputOption
        {
            Print = 0,
            Preview = 1,
            PrintAndEmail = 2,
            Email = 3
        };

        private bool hideTax = false;
        private string logoFilename;
        private int receiptID = 0;
        private string dsn;
        private bool printVoid = false;
        private string tempStorageFolder;
        private string emailAddress;
        private string subject;
        private string messageBody;
        private bool hideDiscountField = false;
        private bool isTaxExempt = false;
        private string otherFieldName;
        private string companyName;
        private int fontSize = 0;


        public Report()
        {

        }

        /* Properties */
        public bool HideTax { private get => hideTax; set => hideTax = value; }
        /// <summary>
        /// HideTax through PrintVoid have private getters, so callers can only set them, and
        /// InitReport is where they are read.
        /// </summary>
        public string LogoFilename { private get => logoFilename; set => logoFilename = value; }
        public int ReceiptID { private get => receiptID; set => receiptID = value; }
        public string DSN { private get => dsn; set => dsn = value; }
        public bool PrintVoid { private get => printVoid; set => printVoid = value; }
        /// <summary>
        /// Used as a folder joined with a backslash; EmailReceipt writes receipt.pdf there each
        /// time.
        /// </summary>
        public string TempStorageFolder { get => tempStorageFolder; set => tempStorageFolder = value; }
        public string EmailAddress { get => emailAddress; set => emailAddress = value; }
        public string Subject { get => subject; set => subject = value; }
        public string MessageBody { get => messageBody; set => messageBody = value; }
        public bool HideDiscountField { get => hideDiscountField; set => hideDiscountField = value; }
        public bool IsTaxExempt { get => isTaxExempt; set => isTaxExempt = value; }
        public string OtherFieldName { get => otherFieldName; set => otherFieldName = value; }
        public string CompanyName { get => companyName; set => companyName = value; }
        public int FontSize { get => fontSize; set => fontSize = value; }



        /* Private functions */
        private string GetConfigValue(string key)
        {
            // Opens the config file that belongs to this assembly's location, not the host
            // process's config, so a COM host still reads this library's settings.
            Configuration config = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
            AppSettingsSection appSettings = (AppSettingsSection)config.GetSection("appSettings");
            // A missing key gives null here, which becomes an empty string, so callers test for ""
            // instead of null.
            string configValue = appSettings.Settings[key]?.Value;
            
            if (configValue != null)
            {
                return configValue;
            }
            return "";
        }

        /* Public functions */
        public MailConfig GetMailServerSettings()
        {
            try
            {
                MailConfig mailConfig = new MailConfig();
                mailConfig.MailServer = GetConfigValue("mailServer");
                mailConfig.MailUser = GetConfigValue("user");
                mailConfig.MailPassword = GetConfigValue("password");
                mailConfig.Email = GetConfigValue("email");
                string portValue = GetConfigValue("port");
                // Empty means absent or blank and gives 0; "587" gives 587, while non-numeric text
                // makes Convert.ToInt32 throw, and the catch rewraps that.
                mailConfig.Port = !portValue.Equals("") ? Convert.ToInt32(portValue) : 0;
                string useTLSValue = GetConfigValue("useTLS");
                // Convert.ToBoolean accepts "True" or "false" in any case, which matches what
                // SetMailServerSettings writes; other text throws.
                mailConfig.UseTLS = !useTLSValue.Equals("") ? Convert.ToBoolean(useTLSValue) : false;
                return mailConfig;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Report.GetMailServerSettings:  {0}", ex.Message));
            }
            
        }

        public void SetMailServerSettings(MailConfig mailConfig)
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
                AppSettingsSection appSettings = (AppSettingsSection)config.GetSection("appSettings");

                // All six keys must already exist, because the indexer does not create them; an
                // appSettings section with no entries throws, as nothing could be saved.
                if (appSettings.Settings.Count > 0)
                {
                    // A missing key fails here, before Save, so nothing from this call reaches the
                    // file.
                    appSettings.Settings["mailServer"].Value = mailConfig.MailServer;
                    appSettings.Settings["user"].Value = mailConfig.MailUser;
                    appSettings.Settings["password"].Value = mailConfig.MailPassword;
                    // Port and UseTLS are stored as text and parsed back by GetMailServerSettings.
                    appSettings.Settings["port"].Value = mailConfig.Port.ToString();
                    appSettings.Settings["useTLS"].Value = mailConfig.UseTLS.ToString();
                    appSettings.Settings["email"].Value = mailConfig.Email;
                    // Modified mode writes the changed entries back to this assembly's config
                    // file.
                    config.Save(ConfigurationSaveMode.Modified);
                }
                else
                {
                    throw new Exception("appSettings has no entries to save the mail settings in");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Report.SetMailServerSettings:  {0}", ex.Message));
            }
        }

        public void RunReport(string reportFilename, bool includeVariables, string reportTitle, OutputOption outputOption)
        {
            
            try
            {
                StiReport report = InitReport(reportFilename, includeVariables);
                if (report != null)
                {
                    switch (outputOption)
                    {
                        case OutputOption.Preview:
                            // These viewer options are static, so they stay in effect for any
                            // later preview in the process.
                            StiOptions.Viewer.Windows.ShowOpenButton = false;
                            StiOptions.Viewer.Windows.ShowFullScreen = true;
                            StiOptions.Viewer.Windows.ShowPageNewButton = false;
                            StiOptions.Viewer.Windows.ShowPageDeleteButton = false;
                            StiOptions.Viewer.Windows.ShowPageDesignButton = false;
                            StiOptions.Viewer.Windows.ShowBookmarksPanel = false;
                            StiOptions.Viewer.Windows.ShowThumbsPanel = false;
                            StiOptions.Viewer.Windows.ShowPageControl = false;
                            StiOptions.Viewer.Windows.ShowEditorTool = false;
                            StiOptions.Viewer.Windows.ShowPageViewMode = false;
                            report.ReportName = reportTitle;
                            report.Show();
                            break;

                        case OutputOption.Print:
                            report.Print(true);
                            break;

                        case OutputOption.PrintAndEmail:
                            // Printing comes first; if the email then fails, the print has already
                            // gone and the error still propagates.
                            report.Print(true);
                            EmailReceipt(report);
                            break;

                        case OutputOption.Email:
                            EmailReceipt(report);
                            break;
                    }
                }
                else
                {
                    throw new Exception("Report filename was not found");
                }
            }
            catch (Exception ex)
            {
                // Nested failures stack prefixes, e.g. a send failure reads
                // "[eReceiptReports]Report.RunReport:  [eReceiptReports]Report.EmailReceipt:  ..."
                // followed by the inner message.
                throw new Exception("[eReceiptReports]Report.RunReport:  "+ex.Message);
            }   
        }

        private void EmailReceipt(StiReport report)
        {
            try
            {
                // Removing an earlier receipt.pdf first means a failed export cannot leave an old
                // receipt to be attached.
                if(File.Exists(TempStorageFolder+"\\receipt.pdf")) File.Delete(TempStorageFolder + "\\receipt.pdf");
                // The report is rendered here before export; CreatePDF exports without this
                // explicit step.
                report.Render(false);
                report.ExportDocument(StiExportFormat.Pdf, TempStorageFolder+"\\receipt.pdf");
                // Settings are reread from the config file on every send, so values saved by
                // SetMailServerSettings apply to the next email.
                MailConfig mailConfig = GetMailServerSettings();
                Mail.MailManager mgr = new Mail.MailManager(mailConfig.MailUser, mailConfig.MailPassword, mailConfig.MailServer, mailConfig.Email, mailConfig.Port, mailConfig.UseTLS);
                // CompanyName becomes the sender's display name.
                mgr.FriendlySenderName = CompanyName;
                mgr.Attachments.Add(TempStorageFolder + "\\receipt.pdf");
                // EmailAddress, Subject and MessageBody must already be set by the caller; they
                // are passed through unchanged.
                mgr.SendMessage(EmailAddress, Subject, MessageBody);
            }
            catch(Exception ex)
            {
                throw new Exception("[eReceiptReports]Report.EmailReceipt:  " + ex.Message);
            }
        }

        public void CreatePDF(string reportFilename, string destLocation, bool includeVariables)
        {
            try
            {
                StiReport report = InitReport(reportFilename, includeVariables);
                if (report != null)
                {
                    // Writes straight to destLocation, without using TempStorageFolder or sending
                    // mail.
                    report.ExportDocument(StiExportFormat.Pdf, destLocation);
                }
                else
                {
                    throw new Exception("Report filename was not found");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("[eReceiptReports]Report.CreatePDF:  " + ex.Message);
            }
        }

        public string GetReportName(string filename)
        {
            try
            {
                string reportName = "Unknown";
                StiReport report = new StiReport();
                // Only the definition is loaded; no database or variables are set, because only
                // the name is read.
                report.Load(filename);
                if (report != null)
                {
                    reportName = report.ReportName;
                }
                return reportName;
            }
            catch(Exception ex)
            {
                throw new Exception("[eReceiptReports]Report.GetReportName:  " + ex.Message);
            }
            
        }

        private StiReport InitReport(string filename, bool includeVariables)
        {
            try
            {
                StiReport report = new StiReport();
                report.Load(filename);
                if (report != null)
                {
                    // Only the first database is rewired; the file must define at least one, of
                    // the SQL type, or the index or the cast throws.
                    StiSqlDatabase database = (StiSqlDatabase)report.Dictionary.Databases[0];
                    database.ConnectionString = DSN;
                    report.Dictionary.Databases[0] = database;
                    if (includeVariables)
                    {
                        // Tax exemption hides the tax on this report only; HideTax keeps its own value.
                        bool hideTaxValue = HideTax;
                        if (IsTaxExempt)
                            hideTaxValue = true;
                        // Each value is written as a string, e.g. ReceiptID 42 gives "42", and
                        // booleans are lowercased to "true" or "false".
                        report.Dictionary.Variables["receiptID"].Value = ReceiptID.ToString();
                        report.Dictionary.Variables["logo"].Value = LogoFilename;
                        // E.g. HideTax false with IsTaxExempt true gives "true".
                        report.Dictionary.Variables["hideTax"].Value = hideTaxValue.ToString().ToLower();
                        report.Dictionary.Variables["hideDiscount"].Value = HideDiscountField.ToString().ToLower();
                        report.Dictionary.Variables["otherFieldName"].Value = OtherFieldName;
                    }
                    // The watermark is added even when includeVariables is false, and only to the
                    // first page.
                    if (PrintVoid)
                    {
                        //Write a void watermark
                        StiWatermark wm = new StiWatermark();
                        wm.Text = "VOID";
                        wm.ShowBehind = true;
                        report.Pages[0].Watermark = wm;
                    }
                    return report;
                }

                return null;
            }
            catch(Exception ex)
            {
                // The error reaches the public caller, which adds its own prefix.
                throw ex;
            }
        }
    }
}

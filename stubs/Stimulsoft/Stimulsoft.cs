// A plain stand-in for the commercial report engine: only the members that eReceiptReports calls.
// A template is a plain XML file of this stand-in's own:
// <Report Name="..."><Database ConnectionString="..."/><Variable Name="..." Value="..."/><Page>text with {name}</Page></Report>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;

namespace Stimulsoft.Report
{
    public enum StiExportFormat
    {
        Pdf
    }

    public static class StiOptions
    {
        public static class Viewer
        {
            public static class Windows
            {
                public static bool ShowOpenButton = true;
                public static bool ShowFullScreen = false;
                public static bool ShowPageNewButton = true;
                public static bool ShowPageDeleteButton = true;
                public static bool ShowPageDesignButton = true;
                public static bool ShowBookmarksPanel = true;
                public static bool ShowThumbsPanel = true;
                public static bool ShowPageControl = true;
                public static bool ShowEditorTool = true;
                public static bool ShowPageViewMode = true;
            }
        }
    }

    public class StiReport
    {
        private List<string> renderedPages;

        public string ReportName { get; set; }
        public StiDictionary Dictionary { get; } = new StiDictionary();
        public List<StiPage> Pages { get; } = new List<StiPage>();

        public void Load(string path)
        {
            XElement root = XDocument.Load(path).Root;
            ReportName = (string)root.Attribute("Name");
            foreach (XElement database in root.Elements("Database"))
                Dictionary.Databases.Add(new StiSqlDatabase { ConnectionString = (string)database.Attribute("ConnectionString") });
            foreach (XElement variable in root.Elements("Variable"))
                Dictionary.Variables.Add(new StiVariable { Name = (string)variable.Attribute("Name"), Value = (string)variable.Attribute("Value") });
            foreach (XElement page in root.Elements("Page"))
                Pages.Add(new StiPage { Text = page.Value.Trim() });
        }

        /// <summary>
        /// Unlike the library's Render, which fills the report from its data sources, this stub
        /// ignores showProgress and the databases. It only replaces {name} with variable values and
        /// puts watermark text first.
        /// </summary>
        public void Render(bool showProgress)
        {
            renderedPages = new List<string>();
            foreach (StiPage page in Pages)
            {
                string text = page.Text;
                foreach (StiVariable variable in Dictionary.Variables)
                    text = text.Replace("{" + variable.Name + "}", variable.Value);
                if (page.Watermark != null)
                    text = page.Watermark.Text + Environment.NewLine + text;
                renderedPages.Add(text);
            }
        }

        private List<string> RenderedPages()
        {
            if (renderedPages == null)
                Render(false);
            return renderedPages;
        }

        public void ExportDocument(StiExportFormat format, string path)
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
            XFont font = new XFont("Arial", 10);
            using (PdfDocument document = new PdfDocument())
            {
                foreach (string text in RenderedPages())
                {
                    using (XGraphics graphics = XGraphics.FromPdfPage(document.AddPage()))
                    {
                        double y = 40;
                        foreach (string line in text.Split('\n'))
                        {
                            graphics.DrawString(line.TrimEnd('\r'), font, XBrushes.Black, 40, y);
                            y += 14;
                        }
                    }
                }
                document.Save(path);
            }
        }

        /// <summary>
        /// The library sends the report to a printer, with a print dialog when showPrintDialog is
        /// true. This stub writes each rendered page to Console.Out and ignores the flag.
        /// </summary>
        public void Print(bool showPrintDialog)
        {
            foreach (string text in RenderedPages())
                Console.WriteLine(text);
        }

        /// <summary>
        /// Of the viewer options only ShowFullScreen acts here. The library's viewer also hides
        /// buttons and panels by the other switches, which this stub ignores.
        /// </summary>
        public void Show()
        {
            Form viewer = new Form { Text = ReportName };
            viewer.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, Text = string.Join(Environment.NewLine + Environment.NewLine, RenderedPages()) });
            if (StiOptions.Viewer.Windows.ShowFullScreen)
                viewer.WindowState = FormWindowState.Maximized;
            viewer.Show();
        }
    }
}

namespace Stimulsoft.Report.Dictionary
{
    public class StiDictionary
    {
        public List<StiSqlDatabase> Databases { get; } = new List<StiSqlDatabase>();
        public StiVariablesCollection Variables { get; } = new StiVariablesCollection();
    }

    public class StiSqlDatabase
    {
        public string ConnectionString { get; set; }
    }

    public class StiVariable
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class StiVariablesCollection : List<StiVariable>
    {
        public StiVariable this[string name] => this.FirstOrDefault(variable => variable.Name == name);
    }
}

namespace Stimulsoft.Report.Components
{
    public class StiPage
    {
        public string Text { get; set; }
        public StiWatermark Watermark { get; set; }
    }

    public class StiWatermark
    {
        public string Text { get; set; }
        public bool ShowBehind { get; set; }
    }
}

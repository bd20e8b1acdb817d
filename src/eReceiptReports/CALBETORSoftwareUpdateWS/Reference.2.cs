namespace eReceiptReports.CALBETORSoftwareUpdateWS {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetLatestProductVersionCompletedEventHandler(object sender, GetLatestProductVersionCompletedEventArgs e);
}

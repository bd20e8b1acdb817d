/*
 * Tests the update client against a local SOAP server. UpdateServiceFixture reads the service URL
 * from this test assembly's config, passes it into Settings, and starts UpdateService.exe under
 * mono on that URL's scheme, host and port. The tests then request product versions both
 * synchronously and through the async event. The expected version strings depend on the server's
 * versions.txt.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using eReceiptReports;
using eReceiptReports.CALBETORSoftwareUpdateWS;
using eReceiptReports.Properties;
using Xunit;

namespace Tests
{
    public sealed class UpdateServiceFixture : IDisposable
    {
        private readonly Process server;

        public UpdateServiceFixture()
        {
            ClientSettingsSection section = (ClientSettingsSection)ConfigurationManager.OpenExeConfiguration(typeof(UpdateServiceFixture).Assembly.Location).GetSection("applicationSettings/eReceiptReports.Properties.Settings");
            // The setting's value is stored as XML inside the section, so it is read through
            // ValueXml.InnerText.
            string url = section.Settings.Get("eReceiptReports_CALBETORSoftwareUpdate_Update").Value.ValueXml.InnerText;
            // Mono's settings provider reads the entry assembly's config, which is the runner's and not this host's,
            // so the value in this host's App.config is handed on to Settings here.
            Settings.Default["eReceiptReports_CALBETORSoftwareUpdate_Update"] = url;
            // GetLeftPart(Authority) keeps scheme, host and port, and the trailing slash is
            // required for an HttpListener prefix.
            server = Process.Start(new ProcessStartInfo("mono", "UpdateService.exe " + new Uri(url).GetLeftPart(UriPartial.Authority) + "/") { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading the first line waits for the server's "Listening on" message, so no test
            // calls before the listener has started.
            server.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }

    public class UpdateTests : IClassFixture<UpdateServiceFixture>
    {
        [Fact]
        public void GetLatestSoftwareVersion_ListedProductGivesItsVersion()
        {
            Assert.Equal("3.2.1", new CALBETORSoftwareUpdate().GetLatestSoftwareVersion(42));
        }

        [Fact]
        public void GetLatestSoftwareVersion_UnlistedProductThrows()
        {
            // A SOAP fault returned by the server reaches the client as SoapException.
            Assert.Throws<SoapException>(() => new CALBETORSoftwareUpdate().GetLatestSoftwareVersion(99));
        }

        [Fact]
        public async Task GetLatestProductVersionAsync_RaisesCompletedWithVersion()
        {
            TaskCompletionSource<string> completed = new TaskCompletionSource<string>();
            Update client = new Update();
            // The Completed event fills the task source. The ten-second Task.Delay in WhenAny
            // keeps the test from hanging if the event never fires. A call that failed would make
            // e.Result throw inside the handler.
            client.GetLatestProductVersionCompleted += (sender, e) => completed.SetResult(e.Result);
            client.GetLatestProductVersionAsync(7);
            Assert.Same(completed.Task, await Task.WhenAny(completed.Task, Task.Delay(10000)));
            Assert.Equal("1.0.4", completed.Task.Result);
        }
    }
}

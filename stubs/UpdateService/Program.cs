// A small stand-in for the update web service that CALBETORSoftwareUpdate asks: a SOAP 1.1 server on
// HttpListener that answers GetLatestProductVersion with the version that versions.txt beside it lists
// for the productID ("productID version" on a line), and a SOAP fault for a product it does not list.
// Usage: mono UpdateService.exe http://localhost:8731/
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace UpdateService
{
    public static class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = "http://com.fuhrsoftware.org/";

        public static void Main(string[] args)
        {
            string versionsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "versions.txt");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Listening on " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                XElement answer;
                try
                {
                    XElement request = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Element(Service + "GetLatestProductVersion");
                    if (request == null)
                        throw new Exception("Only GetLatestProductVersion is served");
                    string productID = ((string)request.Element(Service + "productID")).Trim();
                    string version = File.ReadLines(versionsFile)
                        .Select(line => line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                        .Where(fields => fields.Length == 2 && fields[0] == productID)
                        .Select(fields => fields[1]).FirstOrDefault();
                    if (version == null)
                        throw new Exception("Product " + productID + " is not listed");
                    answer = new XElement(Service + "GetLatestProductVersionResponse", new XElement(Service + "GetLatestProductVersionResult", version));
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    answer = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", ex.Message), new XElement("detail"));
                }
                XElement envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", answer));
                byte[] body = Encoding.UTF8.GetBytes(new XDeclaration("1.0", "utf-8", null) + envelope.ToString(SaveOptions.DisableFormatting));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}

/*
 * Exposes a dual COM interface whose one method returns the latest version string for a product ID
 * from the Update web service client.
 */
using System.Runtime.InteropServices;
using eReceiptReports.CALBETORSoftwareUpdateWS;


namespace eReceiptReports
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class CALBETORSoftwareUpdate
    {
        public string GetLatestSoftwareVersion(int productID)
        {
            Update client = new Update();
            return client.GetLatestProductVersion(productID);
        }
    }
}

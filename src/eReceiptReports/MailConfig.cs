/*
 * Holds outgoing mail settings as a plain data object for COM callers; Report fills it from
 * appSettings, writes it back, and passes its values to the mail sender.
 */
using System.Runtime.InteropServices;

namespace eReceiptReports
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class MailConfig
    {
        private string mailServer;
        private string email;
        private string mailUser;
        private string mailPassword;
        /// <summary>
        /// Port 0 and UseTLS false are also what GetMailServerSettings uses when a key is empty.
        /// </summary>
        private int port = 0;
        private bool useTLS = false;

        public string MailServer { get => mailServer; set => mailServer = value; }
        public string Email { get => email; set => email = value; }
        public string MailUser { get => mailUser; set => mailUser = value; }
        public string MailPassword { get => mailPassword; set => mailPassword = value; }
        public int Port { get => port; set => port = value; }
        public bool UseTLS { get => useTLS; set => useTLS = value; }
    }
}

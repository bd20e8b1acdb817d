/*
 * Sends email over SMTP with System.Net.Mail, using server, sender, credential, port and TLS
 * settings stored on the instance. The constructor stores these settings and starts with an empty
 * friendly sender name and an empty attachment list. Both shorter SendMessage overloads lead into
 * the list form: a single address becomes a one-item list, and plain text is the default. That
 * method builds a new client and message on each call and applies credentials, port and TLS only
 * when they are set. Any failure is rethrown wrapped in an exception whose message starts with the
 * method name.
 */
using System;
using System.Collections;
using System.Text;

namespace Mail
{
	public class MailManager
	{
		private string m_SMTPUser, m_SMTPPassword, m_SMTPServer, m_SMTPSender;
		private int m_SMTPPort;
		private bool m_SMTPUseTLS;
		/// <summary>
		/// Holds file paths. The list is kept between calls, so every later send attaches the same
		/// files, each named by its bare file name.
		/// </summary>
		private ArrayList m_Attachments;
		private string m_FriendlySenderName;

		#region Properties
		public string smtpServer
		{
			get
			{
				return this.m_SMTPServer;
			}
			set
			{
				m_SMTPServer = value;
			}
		}

		public string smtpSender
		{
			get
			{
				return this.m_SMTPSender;
			}
			set
			{
				m_SMTPSender = value;
			}
		}

		public string smtpUser
		{
			get
			{
				return this.m_SMTPUser;
			}
			set
			{
				m_SMTPUser = value;
			}
		}

		public string smtpPassword
		{
			get
			{
				return this.m_SMTPPassword;
			}
			set
			{
				m_SMTPPassword = value;
			}
		}

		public int port
		{
			get
			{
				return this.m_SMTPPort;
			}
			set
			{
				m_SMTPPort = value;
			}
		}

		public bool useTLS
		{
			get
			{
				return this.m_SMTPUseTLS;
			}
			set
			{
				m_SMTPUseTLS = value;
			}
		}

		public ArrayList Attachments
		{
			get
			{
				return this.m_Attachments;
			}
			set
			{
				this.m_Attachments = value;
			}
		}

		public string FriendlySenderName
		{
			get
			{
				return this.m_FriendlySenderName;
			}
			set
			{
				this.m_FriendlySenderName = value;
			}
		}
		#endregion

		public MailManager(string smtpUser, string smtpPassword, string smtpServer, string smtpSender, int port, bool useTLS)
		{
			this.smtpServer = smtpServer;
			this.smtpSender = smtpSender;
			this.smtpUser = smtpUser;
			this.smtpPassword = smtpPassword;
			this.port = port;
			this.useTLS = useTLS;
			this.FriendlySenderName = "";
			this.Attachments = new ArrayList();
		}

		public void SendMessage(string to, string subject, string body)
		{
			SendMessage(to, subject, body, false);
		}
            
		public void SendMessage(string to, string subject, string body, bool sendAsHTML)
		{
			ArrayList recipientsArray = new ArrayList();
			recipientsArray.Add(to);
			SendMessage(recipientsArray, subject, body, sendAsHTML);
		}

		public void SendMessage(ArrayList recipients, string subject, string body, bool sendAsHTML)
		{
			System.Net.Mail.MailMessage myMessage = null;
			System.Net.Mail.SmtpClient smtpClient = null;

			try
			{
				smtpClient = new System.Net.Mail.SmtpClient(this.smtpServer);

				myMessage = new System.Net.Mail.MailMessage();
				myMessage.From = new System.Net.Mail.MailAddress(this.smtpSender, this.FriendlySenderName);

				// The foreach casts each entry to string, so a non-string entry throws and ends up
				// in the wrapping exception below.
				foreach(string recipient in recipients)
					myMessage.To.Add(new System.Net.Mail.MailAddress(recipient));

				myMessage.Subject = subject;
				myMessage.Body = body;
				myMessage.BodyEncoding = System.Text.Encoding.UTF8;
				myMessage.IsBodyHtml = sendAsHTML;
            
				if(this.Attachments != null)
				{
					foreach(string fileName in this.Attachments)
					{
						System.Net.Mail.Attachment attachment = new System.Net.Mail.Attachment(fileName);
						attachment.Name = System.IO.Path.GetFileName(fileName);
						myMessage.Attachments.Add(attachment);
					}
				}

				// An empty user name skips explicit credentials and leaves the client's default
				// credential and delivery settings in place.
				if(! smtpUser.Equals(""))
				{
					smtpClient.UseDefaultCredentials = false;
					smtpClient.Credentials = new System.Net.NetworkCredential(smtpUser, smtpPassword);
					smtpClient.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
				}

				// A port of zero or less keeps the client's default port.
				if(this.port > 0)
				{
					smtpClient.Port = port;
				}

				if(this.useTLS)
				{
					smtpClient.EnableSsl = true;
				}

				smtpClient.Send(myMessage);

                foreach(System.Net.Mail.Attachment attachment in myMessage.Attachments)
				{
					attachment.Dispose();
				}
			} 
			catch(Exception e)
			{
                // The original exception is passed as the inner exception, so callers keep the
                // underlying SMTP or address error.
                throw new Exception("MailManager.SendMessage:  " + e.Message, e);
			}
            finally
            {
                // Runs whether or not the send succeeded, including when building the message
                // fails part-way, so the message and client are disposed in every case.
                if (myMessage != null)
                {
                    myMessage.Dispose();
                }
                if (smtpClient != null)
                {
                    smtpClient.Dispose();
                }
            }
            
		}
    }
}

// Stand-in: a small working replacement for Chilkat.MailMan, the mail component's SMTP client,
// which no registry serves. It hands the work on to MailKit and reports a failure as one of the
// mail component's SmtpFailReason keywords.
using System;
using System.IO;
using System.Net.Sockets;
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;

namespace Chilkat
{
    public class MailMan : IDisposable
    {
        #region Properties

        public string SmtpHost { get; set; }

        public int SmtpPort { get; set; } = 25;

        /// <summary>
        /// Upgrade the connection with STARTTLS.
        /// </summary>
        public bool StartTLS { get; set; }

        /// <summary>
        /// TLS from the moment of connecting.
        /// </summary>
        public bool SmtpSsl { get; set; }

        /// <summary>
        /// When on, port 465 connects with TLS whatever SmtpSsl says.
        /// </summary>
        public bool AutoFix { get; set; } = true;

        /// <summary>
        /// Sign in only when a user name is given.
        /// </summary>
        public string SmtpUsername { get; set; }

        public string SmtpPassword { get; set; }

        /// <summary>
        /// When set, the SMTP conversation is written to this file.
        /// </summary>
        public string DebugLogFilePath { get; set; }

        public bool VerboseLogging { get; set; }

        /// <summary>
        /// Why the last SendEmail failed, or "Success".
        /// </summary>
        public string SmtpFailReason { get; private set; } = "Success";

        #endregion

        #region Methods

        public bool SendEmail(Email email)
        {
            if (string.IsNullOrWhiteSpace(SmtpHost))
            {
                return Fail("NoSmtpHostname");
            }
            if (email.To.Count == 0)
            {
                return Fail("NoRecipients");
            }
            if (string.IsNullOrWhiteSpace(email.From))
            {
                return Fail("NoFrom");
            }

            bool connected = false;
            using (SmtpClient client = string.IsNullOrEmpty(DebugLogFilePath) ? new SmtpClient() : new SmtpClient(new ProtocolLogger(DebugLogFilePath)))
            {
                try
                {
                    client.Connect(SmtpHost, SmtpPort, SecureSocketOptions);
                    connected = true;
                    if (!string.IsNullOrEmpty(SmtpUsername))
                    {
                        client.Authenticate(SmtpUsername, SmtpPassword ?? string.Empty);
                    }
                    client.Send(email.ToMimeMessage());
                    client.Disconnect(true);
                }
                catch (Exception ex)
                {
                    return Fail(FailReason(ex, connected));
                }
            }
            SmtpFailReason = "Success";
            return true;
        }

        public void Dispose()
        {
        }

        #endregion

        #region Helper Functions

        private SecureSocketOptions SecureSocketOptions
        {
            get
            {
                if (SmtpSsl || (AutoFix && SmtpPort == 465))
                {
                    return SecureSocketOptions.SslOnConnect;
                }
                return StartTLS ? SecureSocketOptions.StartTls : SecureSocketOptions.None;
            }
        }

        private bool Fail(string reason)
        {
            SmtpFailReason = reason;
            return false;
        }

        private string FailReason(Exception ex, bool connected)
        {
            if (ex is TimeoutException)
            {
                return "Timeout";
            }
            if (!connected)
            {
                // Reached the server, but the TLS upgrade it was asked for did not happen.
                return (StartTLS && !(ex is SocketException)) ? "StartTlsFailed" : "ConnectFailed";
            }
            if (ex is AuthenticationException)
            {
                return "AuthFailure";
            }
            if (ex is SmtpCommandException command)
            {
                switch (command.ErrorCode)
                {
                    case SmtpErrorCode.RecipientNotAccepted:
                        return "NoValidRecipients";
                    case SmtpErrorCode.SenderNotAccepted:
                        return "FromFailure";
                    default:
                        return "DataFailure";
                }
            }
            if (ex is ServiceNotConnectedException || ex is IOException)
            {
                return "ConnectionLost";
            }
            return "Failed";
        }

        #endregion
    }
}

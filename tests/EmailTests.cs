/*
 * Tests EmailSettings.Send against a local netDumbster SMTP server, with a Logging that writes to
 * a temporary folder and a TextBox. xUnit creates a new instance for each test, so every test gets
 * its own server, folder and log, and each log already holds a "Task started" line. Dispose stops
 * the server and removes the folder. The tests cover a normal send, a test message after a failed
 * encrypted attempt, and a connection failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using netDumbster.smtp;
using XQScheduler.Properties;
using Xunit;

namespace XQScheduler.Tests
{
    public sealed class EmailTests : IDisposable
    {
        /// <summary>
        /// The server's port is read back from Configuration.Port rather than assumed.
        /// </summary>
        private readonly SimpleSmtpServer _server = SimpleSmtpServer.Start();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Logging _log;

        public EmailTests()
        {
            Directory.CreateDirectory(_folder);
            _log = new Logging { LogFilePath = _folder, TextBox = new TextBox() };
            _log.Append("Task started");
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Each call writes report.txt into the folder and attaches it, and the To list mixes comma
        /// and semicolon separators.
        /// </summary>
        private EmailSettings Email(int port)
        {
            string attachment = Path.Combine(_folder, "report.txt");
            File.WriteAllText(attachment, "report");
            return new EmailSettings
            {
                ServerName = "localhost", ServerPort = port, From = "xq@example.com",
                To = "a@example.com, b@example.com;c@example.com", Attachments = { attachment },
            };
        }

        [Fact]
        public void SendsTheRunLogWithAttachmentsToEveryAddress()
        {
            Assert.True(Email(_server.Configuration.Port).Send(_log, false, out bool insecure, "Nightly run"));
            Assert.False(insecure);
            SmtpMessage mail = _server.ReceivedEmail.Single();
            Assert.Equal("Nightly run", mail.Subject);
            // Both separators split the list, so the three addresses arrive as three recipients in
            // their given order.
            Assert.Equal(new[] { "a@example.com", "b@example.com", "c@example.com" }, mail.ToAddresses.Select(a => a.ToString()));
            // The body carries the run log, and the attachment's name appears in the raw message
            // data.
            Assert.Contains("Task started", mail.Data);
            Assert.Contains("report.txt", mail.Data);
        }

        [Fact]
        public void TestMessageRetriesWithoutEncryptionOnlyWithoutAccountAndLeavesAttachmentsOut()
        {
            EmailSettings email = Email(_server.Configuration.Port);
            // The encrypted attempt fails against this server; with no Account set, the test
            // message is resent unencrypted and insecure reports that.
            email.EnableSsl = true;
            Assert.True(email.Send(_log, true, out bool insecure, null));
            Assert.True(insecure);
            SmtpMessage mail = _server.ReceivedEmail.Single();
            // A test message carries the TEST_EMAIL_BODY text and no attachments.
            Assert.Contains(string.Format(Resources.TEST_EMAIL_BODY, "XQScheduler"), mail.Data);
            Assert.DoesNotContain("report.txt", mail.Data);

            // With an account, the sign-in never goes out unencrypted.
            email.Account = "xq";
            // With an Account set there is no unencrypted retry, so Send fails and the server
            // still holds only the first mail.
            Assert.False(email.Send(_log, true, out insecure, null));
            Assert.Single(_server.ReceivedEmail);
        }

        [Fact]
        public void FailureIsLoggedWithItsReason()
        {
            // Binding to port 0 lets the system choose a free port, and stopping the listener
            // leaves a port that refuses connections.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            EmailSettings email = Email(closedPort);
            Assert.False(email.Send(_log, false, out bool insecure, "Nightly run"));
            // The logged reason is the resource text for the To list followed by the status name.
            string reason = string.Format(Resources.ERROR_EMAIL_FAILED, email.To) + " Error=ConnectFailed.";
            Assert.Contains("Warning: " + reason, _log.LogFileContents);
            // A mail failure counts as a warning, so the exit code rises only to Notes, and
            // Nesting is back at 0 after Send.
            Assert.Equal(Logging.ExitCodes.Notes, _log.ExitCode);
            Assert.Equal(0, _log.Nesting);

            // In test mode the same reason is shown in the TextBox.
            Assert.False(email.Send(_log, true, out insecure, "Test"));
            Assert.Contains(reason, _log.TextBox.Text);
        }
    }
}

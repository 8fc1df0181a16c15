// Stand-in: a small working replacement for Chilkat.Email, the mail component's message, which no
// registry serves. It builds a MimeKit message for MailMan to send.
using MimeKit;
using MimeKit.Utils;

namespace Chilkat
{
    public class Email
    {
        #region Properties

        public string From { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// Plain text body.
        /// </summary>
        public string Body { get; set; }

        internal InternetAddressList To { get; } = new InternetAddressList();

        #endregion

        #region Methods

        public void AddTo(string name, string address)
        {
            To.Add(new MailboxAddress(name, address));
        }

        /// <summary>
        /// Reads the file now; a missing file throws. The part gets a Content-ID, which some
        /// receivers (netDumbster under Mono among them) need to read an attachment.
        /// </summary>
        public void AddFileAttachment(string path)
        {
            _body.Attachments.Add(path).ContentId = MimeUtils.GenerateMessageId();
        }

        /// <summary>
        /// The message as MailMan sends it.
        /// </summary>
        internal MimeMessage ToMimeMessage()
        {
            MimeMessage message = new MimeMessage();
            message.From.Add(MailboxAddress.Parse(From));
            message.To.AddRange(To);
            message.Subject = Subject ?? string.Empty;
            _body.TextBody = Body ?? string.Empty;
            message.Body = _body.ToMessageBody();
            return message;
        }

        #endregion

        private readonly BodyBuilder _body = new BodyBuilder();
    }
}

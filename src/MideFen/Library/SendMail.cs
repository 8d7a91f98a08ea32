/*
 * Sends UTF-8 e-mail over SMTP. The constructor fixes the server, credentials, port and SSL; the
 * caller sets sender, subject, body and recipients through properties, then calls Sending or
 * SendingManyReceives. Both build the message the same way, add recipients, and open a new
 * SmtpClient for each send, disposing it and the message afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace MideFen.Library
{
    public class SendMail
    {
        private readonly string _host;
        private readonly string _user;
        private readonly string _password;
        private readonly int _port;
        private readonly bool _enableSsl;

        public SendMail(string host, string user, string password, int port, bool enableSsl)
        {
            _host = host;
            _user = user;
            _password = password;
            _port = port;
            _enableSsl = enableSsl;
        }

        public string SenderName { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool MailToHTML { get; set; }
        // Sender address; the SMTP user is used when empty.
        public string mailSendFrom { get; set; }
        // Receiver for Sending.
        public string ToUser { get; set; }
        // Receivers for SendingManyReceives.
        public MailAddressCollection ToUsers { get; set; }

        // Sends to ToUser. Failures throw.
        public void Sending()
        {
            using (var message = CreateMessage())
            {
                // MailAddressCollection.Add parses the string, so ToUser may hold several
                // comma-separated addresses; a null or empty value throws.
                message.To.Add(ToUser);
                Send(message);
            }
        }

        // Sends one message to every address in ToUsers. Failures throw.
        public void SendingManyReceives()
        {
            using (var message = CreateMessage())
            {
                // ToUsers must not be null here. Each address is added as given, duplicates
                // included.
                foreach (var address in ToUsers)
                {
                    message.To.Add(address);
                }
                Send(message);
            }
        }

        private MailMessage CreateMessage()
        {
            // With mailSendFrom empty the SMTP login name becomes the sender, so it must then be a
            // valid address.
            var from = string.IsNullOrEmpty(mailSendFrom) ? _user : mailSendFrom;
            return new MailMessage
            {
                From = new MailAddress(from, SenderName, Encoding.UTF8),
                Subject = Subject,
                SubjectEncoding = Encoding.UTF8,
                Body = Body,
                BodyEncoding = Encoding.UTF8,
                IsBodyHtml = MailToHTML
            };
        }

        private void Send(MailMessage message)
        {
            using (var client = new SmtpClient(_host, _port))
            {
                client.EnableSsl = _enableSsl;
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                // Without a user no credentials are set, and the client's defaults apply.
                if (!string.IsNullOrEmpty(_user))
                {
                    client.UseDefaultCredentials = false;
                    client.Credentials = new NetworkCredential(_user, _password);
                }
                // Blocks until the server accepts the message; SmtpException and other failures
                // reach the caller.
                client.Send(message);
            }
        }
    }
}

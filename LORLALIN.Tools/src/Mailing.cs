/*
 * Sends one mail over SMTP, with the server, the addresses and the content passed as three plain
 * property classes. SendMailAsync builds a client and a message from them, awaits the send and
 * disposes both afterwards.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace LORLALIN.Tools
{
    public class Mailing
    {
        public class MailServer
        {
            public string Username { get; set; }
            public string Password { get; set; }
            public string Server { get; set; }
            public int Port { get; set; }
            public bool SSL { get; set; }
        }

        public class MailAdress
        {
            public string MailFrom { get; set; }
            /// <summary>
            /// Starts as an empty list, so SendMailAsync can iterate it without a null check; a
            /// mail with no recipients makes the send throw.
            /// </summary>
            public List<string> MailTo { get; set; } = new List<string>();
        }

        public class Mail
        {
            public bool IsHTML { get; set; }
            public string Subject { get; set; }
            public string Body { get; set; }
        }

        /// <summary>
        /// Sends the mail over SMTP to every address in MailTo. Credentials are given only when a
        /// user name is set.
        /// </summary>
        public static async Task SendMailAsync(MailServer mailServer, MailAdress mailAdress, Mail mail)
        {
            using (SmtpClient client = new SmtpClient(mailServer.Server, mailServer.Port) { EnableSsl = mailServer.SSL })
            using (MailMessage message = new MailMessage { From = new MailAddress(mailAdress.MailFrom), Subject = mail.Subject, Body = mail.Body, IsBodyHtml = mail.IsHTML })
            {
                if (!string.IsNullOrEmpty(mailServer.Username))
                    client.Credentials = new NetworkCredential(mailServer.Username, mailServer.Password);

                // Each entry is parsed as a mail address as it is added, so a malformed one throws
                // before anything is sent.
                mailAdress.MailTo.ForEach(x => message.To.Add(x));
                await client.SendMailAsync(message);
            }
        }
    }
}

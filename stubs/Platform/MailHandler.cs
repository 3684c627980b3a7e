// Stands in for Bueffeln.Droid's MailHandler (hands the mail to the phone's mail app): each mail is written to
// a folder of its own under <app folder>/outbox: mail.txt (to, cc, bcc, subject, body) and the attachments.
using System;
using System.IO;
using System.Text;
using Bueffeln.Dtos;

namespace Bueffeln.Platform
{
    public class MailHandler : IMailHandler
    {
        public static string OutboxFolder => Path.Combine(PlatformInit.AppDataFolder, "outbox");

        public bool CanSendEmail => true;

        public bool CanSendEmailAttachments => true;

        public bool CanSendEmailBodyAsHtml => true;

        public void SendEmail(EmailMessage email)
        {
            if (email == null)
            {
                throw new ArgumentNullException(nameof(email));
            }

            string folder = Path.Combine(OutboxFolder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff"));
            for (int i = 2; Directory.Exists(folder); i++)
            {
                folder = Path.Combine(OutboxFolder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + i);
            }
            Directory.CreateDirectory(folder);

            var text = new StringBuilder();
            text.AppendLine("To: " + string.Join(", ", email.Recipients));
            text.AppendLine("Cc: " + string.Join(", ", email.RecipientsCc));
            text.AppendLine("Bcc: " + string.Join(", ", email.RecipientsBcc));
            text.AppendLine("Subject: " + email.Subject);
            text.AppendLine("Content-Type: " + (email.IsHtml ? "text/html" : "text/plain"));
            foreach (var attachment in email.Attachments)
            {
                text.AppendLine("Attachment: " + attachment.FileName + " (" + attachment.ContentType + ")");
                File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(attachment.FileName)), attachment.FileContent ?? new byte[0]);
            }
            text.AppendLine();
            text.Append(email.Message);
            File.WriteAllText(Path.Combine(folder, "mail.txt"), text.ToString());

            PlatformInit.Record("mail to " + string.Join(", ", email.Recipients) + ": " + email.Subject + " -> " + folder);
        }

        public void SendEmail(string to = null, string subject = null, string message = null)
            => SendEmail(new EmailMessage(to, subject, message));
    }
}

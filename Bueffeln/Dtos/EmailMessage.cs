/*
 * Holds the parts of an outgoing email as plain settable state: subject, body, an HTML flag, three
 * recipient lists and attachments. The constructors chain. The optional-argument one calls the
 * single-recipient one, which calls the parameterless one, so Subject and Message start empty
 * before being set to the given text. Each list property creates its backing list on first read,
 * so callers can add to Recipients, RecipientsCc, RecipientsBcc or Attachments without a null
 * check. Assigning null through a setter only means the next read creates a fresh empty list.
 */
using System.Collections.Generic;

namespace Bueffeln.Dtos
{
    public class EmailMessage
    {

        private List<string> _recipientsBcc;

        private List<string> _recipientsCc;

        private List<string> _recipients;

        private List<EmailAttachment> _attachments;

        /// <summary>
        /// Ermöglicht das Anzeigen einer neuen Email mit der nativen Email App
        /// 
        /// Beispiele: https://developer.android.com/guide/components/intents-common#Email
        /// https://msdn.microsoft.com/en-us/library/windows/apps/dn640269.aspx
        /// https://developer.apple.com/library/content/documentation/iPhone/Conceptual/iPhoneOSProgrammingGuide/RetrievingURLInformation/RetrievingURLInformation.html#//apple_ref/doc/uid/TP40007072-CH15-SW10
        /// </summary>
        public EmailMessage(string to) : this()
        {
            // Blank or whitespace-only addresses are skipped, so an argument of spaces leaves
            // Recipients empty instead of adding a blank entry.
            if (!string.IsNullOrWhiteSpace(to))
            {
                this.Recipients.Add(to);
            }
        }

        /// <summary>
        /// Ermöglicht das Anzeigen einer neuen Email mit der nativen Email App
        /// 
        /// Beispiele: https://developer.android.com/guide/components/intents-common#Email
        /// https://msdn.microsoft.com/en-us/library/windows/apps/dn640269.aspx
        /// https://developer.apple.com/library/content/documentation/iPhone/Conceptual/iPhoneOSProgrammingGuide/RetrievingURLInformation/RetrievingURLInformation.html#//apple_ref/doc/uid/TP40007072-CH15-SW10
        /// </summary>        
        public EmailMessage(string to = null, string subject = null, string message = null) : this(to)
        {
            // Null arguments become empty strings, so Subject and Message are not null right after
            // construction.
            this.Subject = subject ?? string.Empty;
            this.Message = message ?? string.Empty;
        }

        internal EmailMessage()
        {
            this.Subject = string.Empty;
            this.Message = string.Empty;
        }

        public string Message { get; set; }

        public bool IsHtml { get; set; }

        public List<EmailAttachment> Attachments { get => _attachments ?? (_attachments = new List<EmailAttachment>()); set => _attachments = value; }

        public List<string> Recipients { get => _recipients ?? (_recipients = new List<string>()); set => _recipients = value; }

        public List<string> RecipientsBcc { get => _recipientsBcc ?? (_recipientsBcc = new List<string>()); set => _recipientsBcc = value; }

        public List<string> RecipientsCc { get => _recipientsCc ?? (_recipientsCc = new List<string>()); set => _recipientsCc = value; }

        public string Subject { get; set; }
    }
}

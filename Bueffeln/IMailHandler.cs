/*
 * Declares sending email from an EmailMessage or from optional parts, plus read-only flags for
 * sending, attachments and HTML bodies.
 */
using Bueffeln.Dtos;

namespace Bueffeln
{
    public interface IMailHandler
    {
        bool CanSendEmail { get; }
        bool CanSendEmailAttachments { get; }
        bool CanSendEmailBodyAsHtml { get; }
        void SendEmail(EmailMessage email);
        void SendEmail(string to = null, string subject = null, string message = null);
    }
}

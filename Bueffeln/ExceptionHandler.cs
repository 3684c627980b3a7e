/*
 * Sends unexpected errors to whatever handler the app has put in AskUserToSendError, and builds
 * error reports that go out by mail or through the web service. Each report has a subject with
 * version and store, plus a body from GetMessageText, which is device info, the current-state dump
 * and the exception details. Every optional piece is fetched in its own try block, so a failing
 * service only removes that piece from the report. Services are fetched without recording a last
 * service call.
 */
using Bueffeln.Dtos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bueffeln
{
    /// <summary>
    /// static Klasse, die Fehlermeldungen behandeln kann
    /// </summary>
    public static class ExceptionHandler
    {
        /// <summary>
        /// int die App informiert, dass eine Exception aufgetreten ist. Die App entscheidet was zu tun ist.
        /// </summary>
        public static Action<Exception, string> AskUserToSendError;

        /// <summary>
        /// zentrale Behandlung aller nicht erwarteten Fehler
        /// </summary>
        public static void HandleException(object exception, string infoMessage = "")
        {
            // An object that is not an Exception reaches the handler as null, together with the
            // info message.
            ThrowAskUserToSendErrorEvent(exception as Exception, infoMessage);
        }

        public static void ThrowAskUserToSendErrorEvent(Exception ex, string infoMessage = "")
        {
            // When no handler is attached, the exception is ignored here.
            AskUserToSendError?.Invoke(ex, infoMessage);
        }

        /// <summary>
        /// Fehlermail an uns Absturz
        /// </summary>
        public static void ReportEMailException(Exception ex, bool isUnhandledException, string infoMessage = "")
        {
            // Store.Intern and an empty version are what end up in the subject when the
            // configuration or version lookup throws.
            Store store = Store.Intern;
            string version = "";
            try
            {
                store = BueffelnHelper.GetService<IConfigurationHandler>(false).GetStoreName();
            }
            catch { }
            try
            {
                version = BueffelnHelper.GetService<IAppVersionHandler>(false).GetVersionFromConfig();
            }
            catch { }

            var subjectText = "ObdaRex - XamApp - Fehlerbericht Absturz - V" + version + " - " + store.ToString();
            var messageText = "InfoMessage: " + infoMessage + System.Environment.NewLine + GetMessageText(ex, isUnhandledException);

            // This lookup and the mail calls below have no try block, so their exceptions reach
            // the caller.
            var emailMessenger = BueffelnHelper.GetService<IMailHandler>(false);
            var recipient = new EmailMessage(null, null, null);
            recipient.Recipients = new List<string>() { "info@lernapp.example" };
            recipient.Subject = subjectText;
            recipient.Message = messageText;

            if (emailMessenger.CanSendEmail)
            {
                emailMessenger.SendEmail(recipient);
                return;
            }
            else
            {
                // The web service is only tried when the device cannot send mail, and only when a
                // connection is possible. The returned task is not awaited, so this method returns
                // before the upload finishes.
                if (BueffelnHelper.GetService<IWebServiceAccess>(false).ConnectionPossible())
                {
                    BueffelnHelper.GetService<IWebServiceAccess>(false).ProtokollEmailAsync(store, recipient.Subject, recipient.Message, false);
                }
            }
        }

        /// <summary>
        /// Fehlerprotokoll im Hintergrund aufzeichnen
        /// </summary>
        public static void ReportBackgroundException(Exception ex, string infoMessage = "")
        {
            ReportBackgroundException(ex, false, infoMessage);
        }

        /// <summary>
        /// Fehlerprotokoll im Hintergrund aufzeichnen
        /// </summary>
        public static void ReportBackgroundException(Exception ex, bool isUnhandledException, string infoMessage = "", params string[] content)
        {
            string version = "";
            try
            {
                version = BueffelnHelper.GetService<IAppVersionHandler>(false).GetVersionFromConfig();
            }
            catch { }

            var subjectText = "ObdaRex - XamApp - Fehlermeldung - V" + version;
            var messageText = "InfoMessage: " + infoMessage + System.Environment.NewLine + GetMessageText(ex, isUnhandledException);

            // The content strings are joined with no separator, and no content yields just
            // "Content: ".
            messageText += "Content: " + string.Concat(content);

            Store store = Store.Intern;
            try
            {
                store = BueffelnHelper.GetService<IConfigurationHandler>(false).GetStoreName();
                // The store name is appended only when its lookup succeeds; otherwise the subject
                // ends with the version.
                subjectText = subjectText + " - " + store.ToString();
            }
            catch { }

            try
            {
                if (BueffelnHelper.GetService<IWebServiceAccess>(false).ConnectionPossible())
                {
                    // warten, falls isUnhandledException=true, da wir sonst abstürzen können
                    if (isUnhandledException)
                    {
                        // Wait blocks the calling thread until the upload task completes.
                        Task.Run(async () => await BueffelnHelper.GetService<IWebServiceAccess>(false).ProtokollEmailAsync(store, subjectText, messageText, false)).Wait();
                    }
                    else
                    {
                        // auf einem anderen Thread ohne Warten senden
                        Task.Run(() => BueffelnHelper.GetService<IWebServiceAccess>(false).ProtokollEmailAsync(store, subjectText, messageText, false));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// A null ex throws at ex.GetType(); the catch then appends the failure text after the
        /// device info that was already collected.
        /// </summary>
        private static string GetMessageText(Exception ex, bool isUnhandledException)
        {
            string messageText = "";
            try
            {
                messageText += GetDeviceInfo();
                messageText += "IsUnhandledException: " + isUnhandledException.ToString() + System.Environment.NewLine;
                messageText += System.Environment.NewLine;
                messageText += "ErrorInformation: " + System.Environment.NewLine;
                messageText += "ErrorType: " + ex.GetType()?.ToString() + System.Environment.NewLine;
                messageText += "ErrorMessage: " + ex.Message + System.Environment.NewLine;
                messageText += "Error: " + ex.ToString() + System.Environment.NewLine;
            }
            catch (Exception ex2)
            {
                messageText += System.Environment.NewLine + "Fehler beim Generieren der Fehlermail: " + ex2.ToString() + System.Environment.NewLine;
            }

            return messageText;
        }

        /// <summary>
        /// Each value has its own try block so that one failing service or platform call omits only
        /// its own line. The current-state dump is appended last.
        /// </summary>
        private static string GetDeviceInfo()
        {
            string result = "";
            try
            {
                result += "Thema: " + BueffelnHelper.GetService<IThemaAccess>(false).GetThema(false).Bezeichnung + System.Environment.NewLine;
            }
            catch { }
            try
            {
                result += "OS: " + Xamarin.Forms.Device.RuntimePlatform + System.Environment.NewLine;
            }
            catch { }
            try
            {
                result += "Idiom: " + Xamarin.Forms.Device.Idiom.ToString() + System.Environment.NewLine;
            }
            catch { }
            try
            {
                result += "App Version: " + BueffelnHelper.GetService<IAppVersionHandler>(false).GetVersionFromConfig() + System.Environment.NewLine;
            }
            catch { }
            try
            {
                result += "DbName: " + BueffelnHelper.GetService<IConfigurationHandler>(false).GetDbName() + System.Environment.NewLine;
            }
            catch { }
            try
            {
                result += "Store: " + BueffelnHelper.GetService<IConfigurationHandler>(false).GetStoreName().ToString() + System.Environment.NewLine;
            }
            catch { }
            try
            {
                result += "Prefix: " + BueffelnHelper.GetService<IConfigurationHandler>(false).GetInAppPrefix(null) + System.Environment.NewLine;
            }
            catch { }
            try
            {
                result += "Timestamp: " + DateTime.Now.ToFormattedString("HH:mm:ss.fff") + System.Environment.NewLine;
            }
            catch { }
            try
            {
                result += "Timestamp UTC: " + DateTime.UtcNow.ToFormattedString("HH:mm:ss.fff") + System.Environment.NewLine;
            }
            catch { }
            try
            {
                result += DeviceInformationHandler.GetDeviceInformationString();
            }
            catch { }
            try
            {
                result += CurrentStateHandler.GetCurrentStateString();
            }
            catch { }

            return result;
        }
    }
}

/*
 * Sends exceptions to ExceptionHandler, either silently or after asking the user whether to send
 * an error report. Unhandled exceptions use a DisplayAlert on the main page, and other reported
 * errors use a message-box overlay. In both cases the user's choice picks an e-mail report or a
 * background report, each run inside its own named lock from ILockHandler.
 */
using System;
using System.Threading.Tasks;
using Bueffeln.Dtos.Enums;
using Bueffeln.Interfaces;
using Bueffeln.Logic;
using Xamarin.Forms;

namespace Bueffeln
{
    public static class UnhandledExceptionHelper
    {
        public static void HandleException(object exception)
        {
            // Objects that are not an Exception become null through the cast before they are
            // reported.
            ExceptionHandler.ReportBackgroundException(exception as Exception, true);
        }

        public static void ReportUnhandledException(Exception ex)
        {
            // Wait blocks the caller until the user has answered and the report has run; the
            // variant below returns without waiting.
            Task.Run(async () =>
            {
                await AskUserToSendError(ex, true);
            }).Wait();
        }
        
        public static void ExceptionHandler_AskUserToSendError(Exception ex, string infoMessage = "")
        {
            Task.Run(async () => 
            {
                await AskUserToSendError(ex, false, infoMessage);
            });
        }

        private static async Task AskUserToSendError(Exception ex, bool isUnhandledException, string infoMessage = "")
        {
            Action sendAction = () =>
            {
                BueffelnHelper.GetService<ILockHandler>(true).RunInLock("ReportEMailException", ()=>ExceptionHandler.ReportEMailException(ex, isUnhandledException, infoMessage));
            };
            Action notSendAction = () =>
            {
                BueffelnHelper.GetService<ILockHandler>(true).RunInLock("ReportBackgroundException", ()=>ExceptionHandler.ReportBackgroundException(ex, isUnhandledException, infoMessage));
            };
            // A non-empty infoMessage replaces the exception's own message in the dialog text.
            string message = string.IsNullOrEmpty(infoMessage) ? ex.Message : infoMessage;
            if (isUnhandledException)
            {
                // DisplayAlert returns true for the accept button, which here is the send-report
                // option.
                if (await App.Current.MainPage.DisplayAlert(BueffelnHelper.Translate("Fehler"), BueffelnHelper.Translate("MsgException_Fehler") + message, BueffelnHelper.Translate("FehlerberichtSenden"), BueffelnHelper.Translate("Ok")))
                {
                    sendAction();
                }
                else
                {
                    notSendAction();
                }
            }
            else
            {
                // The two actions become the message box's callbacks; nothing here waits for the
                // user's choice.
                OverlayHelper.ShowMessagebox(
                    MessageBoxType.Error,
                    BueffelnHelper.Translate("Fehler"),
                    BueffelnHelper.Translate("MsgException_Fehler") + message + "\n",
                    sendAction,
                    notSendAction);
            }
        }
    }
}

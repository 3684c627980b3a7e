/*
 * Covers the screen with a spinner or a progress bar while a static Action runs on a background
 * thread, then hides itself. The static properties are read in the constructor, which also starts
 * the work, so they must be set before it runs. When Action ends, with or without an exception,
 * the hide request is posted to the main thread together with ActionAfterHideOverlay.
 */
using System;
using System.Threading.Tasks;
using Bueffeln.Controls;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;
using Xamarin.Forms;

namespace Bueffeln.Overlays
{
    public class ProgressOverlay : OverlayBase
    {
        #region Properties
        public static Func<Task> Action { private get; set; }
        public static Action ActionAfterHideOverlay { private get; set; }
        /// <summary>
        /// When null, a spinner is shown; otherwise it becomes the binding context of a progress
        /// bar.
        /// </summary>
        public static object ViewModelProgressBar { get; set; }
        public static bool HideStatusbar { get; set; }
        #endregion Properties

        #region Konstruktor
        public ProgressOverlay()
        {
            var mhc = GetMenuHeaderContent();
            // While the overlay is up, the header is hidden and switched to the progress menu
            // type.
            if (mhc != null)
            {
                mhc.MenuType = MenuType.ProgressOverlay;
                mhc.ShowMenuHeader = false;
            }

            BackgroundColor = BueffelnHelper.GetStyle().OverlayBackgroundColor;

            if (HideStatusbar)
            {
                DoHideStatusbar();
            }

            if (ViewModelProgressBar == null)
            {
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                Content = new BueffelnActivityIndicator() { IsRunning = true };
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
            }
            else
            {
                var progressBar = new BueffelnProgressBar()
                {
                    BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(10, 20, 10, 10),
                    BindingContext = ViewModelProgressBar
                };
                Content = progressBar;
            }

            Task.Run(async () =>
            {
                try
                {
                    // A null Action gives a null Task. Awaiting it throws NullReferenceException,
                    // which lands in the general catch.
                    await Action?.Invoke();
                }
                catch(Dtos.Exceptions.ConnectionNotPossibleException)
                {
                    // A connection failure shows a translated message box instead of going through
                    // the general exception handling.
                    OverlayHelper.ShowMessagebox(MessageBoxType.OnlyMessageOK,
                        BueffelnHelper.Translate("PO_Verbindungsfehler"),
                        BueffelnHelper.Translate("PO_VerbindungsfehlerText"),
                        null, null, null, false, false);
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(e, string.Empty);
                }

                // UI changes must run on the main thread. This step runs after either catch, so
                // the overlay closes whether or not Action failed.
                Device.BeginInvokeOnMainThread(() =>
                {
                    OverlayHelper.ThrowHideOverlayCalledEvent(ActionAfterHideOverlay, "ProgressOverlay");
                });
            });
        }

        public void DoHideStatusbar()
        {
            SetHeaderContent();
        }
        #endregion Konstrukt
    }
}

/*
 * Places a RegisterView with a cancel button inside a scroll view over the dimmed background, and
 * hides the status bar. The view model's close callback hides this overlay and then runs the
 * static CloseLoginViewAction, so a caller can also close the login view behind it. The layout
 * follows the orientation on every size change.
 */
using System;
using Bueffeln.Controls;
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;
using Bueffeln.ViewModel;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Overlays
{
    public class RegisterViewOverlay : OverlayBase
    {
        #region Properties
        /// <summary>
        /// Read only when the close callback runs, so it can be set after the overlay exists.
        /// </summary>
        public static Action CloseLoginViewAction { get; set; }
        #endregion Properties

        #region Private Fields
        RegisterView registerView;
        ScrollView scroll;
        #endregion Private Fields

        #region Konstruktor
        public RegisterViewOverlay()
        {
            BackgroundColor = BueffelnHelper.GetStyle().OverlayBackgroundColor;

            GetMenuHeaderContent().ShowStatusBar = false;

            // Lets the form be reached when it is taller than the overlay.
            scroll = new ScrollView();

            registerView = new RegisterView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(20, 20, 20, 10),
                ShowCancelButton = true
            };

            CheckIfLandscapeAndScale();

            ((RegisterViewModel)registerView.BindingContext).CloseViewAction = new Action(() =>
            {
                // Hides the overlay first, then runs the optional login close callback. The cast
                // above throws when the binding context is not a RegisterViewModel.
                OverlayHelper.ThrowHideOverlayCalledEvent();
                CloseLoginViewAction?.Invoke();
            });

            SizeChanged += SizeChangedMethode;

            scroll.Content = registerView;
            Content = scroll;
        }
        #endregion Konstruktor

        private void SizeChangedMethode(object sender, EventArgs e)
        {
            CheckIfLandscapeAndScale();
        }

        /// <summary>
        /// With other Orientation, the RegisterView will scale on height or width.
        /// </summary>
        private void CheckIfLandscapeAndScale()
        {
            // Landscape hides the head symbol. Portrait shows it, fills horizontally and keeps the
            // view top-aligned. Before the first layout both sizes are -1, so the call from the
            // constructor takes the portrait branch.
            if (Width > Height)
            {
                registerView.Margin = new Thickness(20, 20, 20, 10);
                registerView.IsHeadSymbol = false;
            }
            else
            {
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                registerView.Margin = new Thickness(20, 20, 20, 10);
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                registerView.HorizontalOptions = LayoutOptions.FillAndExpand;
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                registerView.VerticalOptions = LayoutOptions.Start;
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen

                registerView.IsHeadSymbol = true;
            }
        }
    }
}

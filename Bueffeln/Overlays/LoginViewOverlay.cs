/*
 * Hosts a LoginView inside a scroll view over the overlay background and adapts its margins to the
 * orientation. When the login view's model reports success through CloseViewAction, the overlay
 * hides itself and then calls the static CloseLoginViewAction. That way a login started from
 * another screen can close that screen too.
 */
using System;
using Bueffeln.ViewModel;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Overlays
{
    public class LoginViewOverlay : OverlayBase
    {
        LoginView loginView;
        ScrollView scroll;

        public static Action CloseLoginViewAction { get; set; }

        public LoginViewOverlay()
        {
            BackgroundColor = BueffelnHelper.GetStyle().OverlayBackgroundColor;

            scroll = new ScrollView();

            loginView = new LoginView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(20, 20, 20, 10),
                ShowCancelButton = true
            };

            // Before layout, Xamarin.Forms reports Width and Height as -1, so this first call
            // takes the portrait branch. SizeChanged reapplies the check once real sizes are
            // known.
            CheckIfLandscapeAndScale();

            //close when logged in
            if (((LoginView)loginView).BindingContext is LoginViewModel _viewModel)
            {
                _viewModel.CloseViewAction = () =>
                  {
                      OverlayHelper.ThrowHideOverlayCalledEvent(null);

                      //Close Main View Login if Login on Main View was clicked
                      CloseLoginViewAction?.Invoke();
                  };
            }

            SizeChanged += SizeChangedMethode;

            scroll.Content = loginView;
            Content = scroll;
        }

        private void SizeChangedMethode(object sender, EventArgs e)
        {
            CheckIfLandscapeAndScale();
        }

        /// <summary>
        /// In landscape, the view is limited to the screen height and the leftover width is split
        /// between the side margins. For example, at 800 by 480 the leftover is 320, so each side
        /// margin is 160 and the view gets 480. The login symbol is shown only in portrait.
        /// </summary>
        private void CheckIfLandscapeAndScale()
        {
            if (Width > Height)
            {
                var overlayWidth = Height;
                var leftOverSpace = Width - overlayWidth;

                loginView.Margin = new Thickness(leftOverSpace / 2, 20, leftOverSpace / 2, 10);

                loginView.IsLoginSymbol = false;
            }
            else
            {
                loginView.Margin = new Thickness(20, 20, 20, 10);
                loginView.HorizontalOptions = LayoutOptions.FillAndExpand;
                loginView.VerticalOptions = LayoutOptions.Start;

                loginView.IsLoginSymbol = true;
            }
        }
    }
}

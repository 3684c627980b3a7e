/*
 * Shows a one-line greeting bar whose text depends on the current account: a random German
 * salutation, then either the username in blue with a random closing phrase, or a translated
 * second part plus an underlined login link. The constructor builds both labels and fills them
 * through LoadData. Tapping the control while logged out registers a callback on the login overlay
 * and asks for the overlay to be shown. That callback later reloads the text on the UI thread and
 * runs CloseLoginViewCommand.
 */
using Bueffeln.Dtos.Logic;
using Bueffeln.Interfaces;
using Bueffeln.Overlays;

using System;

using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class WelcomeControl : ContentView
    {
        /// <summary>
        /// Underlined blue link text that is visible only while no user is logged in;
        /// CheckIfLinkLabelVisible toggles it.
        /// </summary>
        private Label loginLabelLink;
        /// <summary>
        /// Holds the composed greeting built in SetWelcomeTextFormated; it is set through
        /// FormattedText, not plain Text.
        /// </summary>
        private Label loginLabel;

        /// <summary>
        /// Bindable so a parent can supply the command that runs after the login overlay closes; it
        /// may stay unset, because the close callback checks for null.
        /// </summary>
        public static readonly BindableProperty CloseLoginViewCommandProperty =
            BindableProperty.Create(nameof(CloseLoginViewCommand), typeof(Command), typeof(WelcomeControl));

        public Command CloseLoginViewCommand
        {
            get { return (Command)GetValue(CloseLoginViewCommandProperty); }
            set { SetValue(CloseLoginViewCommandProperty, value); }
        }

        public WelcomeControl()
        {
            BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultBackgroundColor");

            HeightRequest = BueffelnHelper.OnPlatform(63, 63, 73);

            var root = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            this.loginLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize,
                FontAttributes = Xamarin.Forms.FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            this.loginLabelLink = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize,
                FontAttributes = Xamarin.Forms.FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = BueffelnHelper.LoadColorFromStyle("DefaultTextColorBlue"),
                TextDecorations = TextDecorations.Underline,
                Text = BueffelnHelper.Translate("ThemenAuswahlView_LoginRegistrieren")
            };

            // Events
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The recognizer sits on the whole control, not only the link label, so a tap on the
            // greeting text also starts the login flow when logged out.
            tapGestureRecognizer.Tapped += this.LoginEvent;
            this.GestureRecognizers.Add(tapGestureRecognizer);

            // Childs
            root.Children.Add(this.loginLabel);
            root.Children.Add(this.loginLabelLink);

            // Must run after both labels are created, because LoadData writes to them.
            LoadData();
            
            Content = root;
        }

        #region Laden
        private void LoadData()
        {
            // One lookup feeds both steps, so the text and the link visibility agree on the same
            // login state.
            AccountInfo accountInfo = GetAccountInfo();

            SetWelcomeTextFormated(accountInfo);
            CheckIfLinkLabelVisible(accountInfo);
        }

        private AccountInfo GetAccountInfo()
        {
            // Queried afresh on every call rather than cached, so LoadData and LoginEvent each see
            // the login state of that moment.
            return BueffelnHelper.GetService<IAccountHelper>(true).GetAccountInfo(false);
        }

        private void CheckIfLinkLabelVisible(AccountInfo accountInfo)
        {
            // Logged-out users see the link; once logged in it is hidden and the greeting shows
            // the name instead.
            this.loginLabelLink.IsVisible = !accountInfo.IsLoggedIn;
        }

        private void SetWelcomeTextFormated(AccountInfo accountInfo)
        {
            var formatedText = new FormattedString();
            // Every greeting starts with the random salutation at the default font size, whatever
            // the login state.
            formatedText.Spans.Add(BueffelnHelper.CreateSpan(Fonts.DefaultFontSize, GetWelcomeText(), false));

            if (accountInfo.IsLoggedIn)
            {
                // The leading space separates name from salutation; for example "Moin" + " " +
                // name + ", das Ziel rückt näher!" gives "Moin Name, das Ziel rückt näher!".
                var userNameSpan = BueffelnHelper.CreateSpan(Fonts.DefaultFontSize, " " + accountInfo.Username, false);
                userNameSpan.ForegroundColor = BueffelnHelper.LoadColorFromStyle("DefaultTextColorBlue");

                formatedText.Spans.Add(userNameSpan);
                formatedText.Spans.Add(BueffelnHelper.CreateSpan(Fonts.DefaultFontSize, GetEndOfWelcomeText(), false));
            }
            else
            {
                // Logged-out text comes from the translation resources instead of the random
                // closing list.
                formatedText.Spans.Add(BueffelnHelper.CreateSpan(Fonts.DefaultFontSize, BueffelnHelper.Translate("ThemenAuswahlView_WelcomeText_Part2"), false));
            }

            // Assigning a new FormattedString replaces the whole text, so repeated LoadData calls
            // rebuild rather than append.
            loginLabel.FormattedText = formatedText;
        }

        private string GetWelcomeText()
        {
            string welcomeText = "";

            // The upper bound of Next is exclusive, so index runs from 1 to 11 and every named
            // case can occur; the default branch lies outside that range.
            var random = new Random();
            int index = random.Next(1, 12);
            
            switch (index)
            {
                case 1:
                    welcomeText = "Hallo";
                    break;
                case 2:
                    welcomeText = "Moin";
                    break;
                case 3:
                    welcomeText = "Guten Tag";
                    break;
                case 4:
                    welcomeText = "Grüß dich";
                    break;
                case 5:
                    welcomeText = "Hallöchen";
                    break;
                case 6:
                    welcomeText = "Servus";
                    break;
                case 7:
                    welcomeText = "Hola";
                    break;
                case 8:
                    welcomeText = "Hey";
                    break;
                case 9:
                    welcomeText = "Hi";
                    break;
                case 10:
                    welcomeText = "Tach";
                    break;
                case 11:
                    welcomeText = "Ahoi";
                    break;
                default:
                    welcomeText = "Hallo";
                    break;
            }

            return welcomeText;
        }

        private string GetEndOfWelcomeText()
        {
            string endOfWelcomeText = "";

            var random = new Random();
            // Next(1, 11) yields 1 to 10, matching the ten phrases; the default branch only covers
            // values outside that range.
            int index = random.Next(1, 11);

            switch (index)
            {
                case 1:
                    // Each phrase begins with its own punctuation because it is appended directly
                    // after the username span with no separator.
                    endOfWelcomeText = ", bereit zum Büffeln?";
                    break;
                case 2:
                    endOfWelcomeText = "! Packen wir die Prüfung an den Hörnern!";
                    break;
                case 3:
                    endOfWelcomeText = ", du bist bereit zum Losbüffeln!";
                    break;
                case 4:
                    endOfWelcomeText = ". Was für ein herrlicher Tag zum Lernen!";
                    break;
                case 5:
                    endOfWelcomeText = ", das kriegen wir hin - Los geht's!";
                    break;
                case 6:
                    endOfWelcomeText = ". Alles klar bei dir?";
                    break;
                case 7:
                    endOfWelcomeText = ", zusammen schaffen wir das!";
                    break;
                case 8:
                    endOfWelcomeText = ", schön, dass du da bist!";
                    break;
                case 9:
                    endOfWelcomeText = ", heute noch näher am Ziel!";
                    break;
                case 10:
                    endOfWelcomeText = ", das Ziel rückt näher!";
                    break;
                default:
                    endOfWelcomeText = ", bereit zum Büffeln?";
                    break;
            }

            return endOfWelcomeText;
        }
        #endregion

        #region Events
        private void LoginEvent(object obj, EventArgs e)
        {
            // Only logged-out taps do anything; a logged-in user tapping the bar gets no response.
            if (!GetAccountInfo().IsLoggedIn)
            {
                // The callback is a static member of the overlay, so each tap replaces any earlier
                // registration; it is set before the overlay is requested so it is already in
                // place when the overlay closes.
                LoginViewOverlay.CloseLoginViewAction = () =>
                {
                    // Label updates are queued onto the UI thread, whichever thread invokes the
                    // close action.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Reloads first so the bar shows the new login state before the bound
                        // command runs.
                        LoadData();

                        if (CloseLoginViewCommand != null)
                        {
                            CloseLoginViewCommand.Execute(null);
                        }
                    });
                };

                // Signals by name that the login overlay should be shown; the close callback above
                // is already registered by this point.
                OverlayHelper.ThrowShowOverlayCalledEvent("LoginViewOverlay");
            }
        }
        #endregion
    }
}

/*
 * Builds the entry screen: a full-size background image with a scrollable area on top that holds
 * the login, registration and password-reset views, each shown or hidden by a flag on the view
 * model's Model. The constructor hides the header, creates the StartViewModel as binding context
 * and creates the three child views before building the layout, because GetScrollViewContent
 * places those instances. Subclasses can replace the login view and either layout part through the
 * virtual methods.
 */
using Bueffeln.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Bueffeln.Logic;
using Xamarin.Essentials;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Enums;
using static Bueffeln.Dtos.Gui.MenuHeaderContent;
using Bueffeln.Connectoren;
using Bueffeln.Controls;

namespace Bueffeln.Views
{
    public class StartView : ViewBase
    {
        protected LoginView loginView;
        protected RegisterView registerView;
        protected PwVergessenView pwVergessenView;
        protected double layoutMarginTop;
        protected double layoutMarginLeft;
        protected BueffelnImage background;
        protected ScrollView scrollLayout;

        public StartViewModel viewModel;

        public StartView()
        {
            SetHeaderContent();
            // Runs before the page has been laid out, so it reads whatever Width and Height hold
            // at that point.
            SetMarginTopAndLeft();
            viewModel = new StartViewModel();
            BindingContext = viewModel;
            BackgroundColor = Color.Gray;
            // The call is virtual and made from the constructor, so an override runs before a
            // subclass's own constructor body has executed.
            loginView = getLoginView();
            ((LoginViewModel)loginView.BindingContext).CloseViewAction = () =>
            {
                // When the login view closes itself, this page's start command runs; the
                // null-conditional call skips it if no command is set.
                viewModel.StartBueffelnCommand?.Execute(null);
            };
            registerView = new RegisterView();
            pwVergessenView = new PwVergessenView();

            // Must follow the creation of all three child views, since the scroll content adds
            // them by reference.
            Content = GetBaseLayout();
            // Static, so every new StartView resets the shared logout status to BothLogouts.
            StartViewModel.LogoutStatus = LogoutInfo.BothLogouts;
        }

        protected virtual LoginView getLoginView() {
            return new LoginView();
        }

        private void SetHeaderContent()
        {
            MenuHeaderContent menuContent = GetMenuHeaderContent();
            menuContent.ShowStatusBar = false;
            menuContent.ShowMenuHeader = false;
        }

        /// <summary>
        /// Both children share cell (0,0), and the scroll view is added second, so it is drawn over
        /// the background image.
        /// </summary>
        protected virtual View GetBaseLayout() {
            Grid layout = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            background = new BueffelnImage()
            {
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("login.jpg"),
                Aspect = Aspect.AspectFill
            };

            layout.Children.Add(background, 0, 0);

            scrollLayout = new ScrollView()
            {
                Content = GetScrollViewContent()
            };

            layout.Children.Add(scrollLayout, 0, 0);

            return layout;
        }

        protected virtual View GetScrollViewContent() {
            Grid scrollGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };

            if (DeviceInformationHandler.DeviceInformation.HasNotch)
            {
                // Devices with a notch get 60 on top and 70 at the bottom; others get 20 left and
                // right and 30 top and bottom.
                scrollGrid.Margin = new Thickness(20, 60, 20, 70);
            }
            else
            {
                scrollGrid.Margin = new Thickness(20, 30);
            }

            var loginStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            loginStack.Children.Add(loginView);

            // The path resolves to "Model.ShowLoginArea" on the inherited StartViewModel context.
            // All three stacks sit in the same grid cell, so these flags decide which area is
            // visible.
            loginStack.SetBinding(StackLayout.IsVisibleProperty, new Binding($"{nameof(StartViewModel.Model)}.{nameof(StartViewModel.Model.ShowLoginArea)}"));
            scrollGrid.AddChild(loginStack);

            var registerStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            registerStack.Children.Add(registerView);
            registerStack.SetBinding(StackLayout.IsVisibleProperty, new Binding($"{nameof(StartViewModel.Model)}.{nameof(StartViewModel.Model.ShowRegisterArea)}"));
            scrollGrid.AddChild(registerStack);

            var pwVergessenStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            pwVergessenStack.Children.Add(pwVergessenView);
            pwVergessenStack.SetBinding(StackLayout.IsVisibleProperty, new Binding($"{nameof(StartViewModel.Model)}.{nameof(StartViewModel.Model.ShowPwVergessenArea)}"));
            scrollGrid.AddChild(pwVergessenStack);

            return scrollGrid;
        }

        protected void SetMarginTopAndLeft()
        {
            bool isLandscape = Width > Height;

            // A notched device in portrait gets a top margin of 50. Landscape gets a left margin
            // of 30, whether or not there is a notch.
            if (DeviceInformationHandler.DeviceInformation.HasNotch && !isLandscape)
            {
                layoutMarginTop = 50;
                layoutMarginLeft = 0;
            }
            else if (isLandscape)
            {
                layoutMarginTop = 0;
                layoutMarginLeft = 30;
            }
            else
            {
                layoutMarginTop = 0;
                layoutMarginLeft = 0;
            }
        }

        /// <summary>
        /// A non-empty text is shown as given; otherwise the label shows the translation of key.
        /// </summary>
        protected Label GetLabel(string key = "", string text = "")
        {
            var label = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
                Text = string.IsNullOrEmpty(text) ? BueffelnHelper.GetService<ILanguageHandler>(true).Translate(key) : text,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Fonts.TitleFontSize,
                Margin = new Thickness(15, 5, 15, 5),
                VerticalTextAlignment = TextAlignment.End
            };

            return label;
        }
    }
}

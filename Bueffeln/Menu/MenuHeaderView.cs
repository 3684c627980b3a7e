/*
 * Builds the app's header bar as a three-column grid: a tappable menu button on the left, a
 * centered title label, and an optional info button on the right. Everything in it is bound to a
 * MenuHeaderContent held in the HeaderContent bindable property. When HeaderContent is assigned,
 * the change callback subscribes to its PropertyChanged and picks the menu image from its
 * MenuType. Later MenuType and HeaderText changes re-pick the image or the label's font size. Taps
 * first play a short scale animation on the tapped icon, then forward to MenuHelper's events or to
 * actions stored in the content, choosing the menu event by MenuType and the current view key.
 */
using Bueffeln.Controls;
using Bueffeln.Dtos.Gui;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bueffeln.Menu
{
    public class MenuHeaderView : ContentView
    {
        /// <summary>
        /// One-way by default, and HeaderContentProperty_Changed runs on each new value, so a
        /// freshly assigned content object is wired up and gets its menu image at once.
        /// </summary>
        public static readonly BindableProperty HeaderContentProperty = BindableProperty.Create("HeaderContent", typeof(MenuHeaderContent), typeof(MenuHeaderView), default(MenuHeaderContent), BindingMode.OneWay, default(BindableProperty.ValidateValueDelegate), HeaderContentProperty_Changed, default(BindableProperty.BindingPropertyChangingDelegate), default(BindableProperty.CoerceValueDelegate), default(BindableProperty.CreateDefaultValueDelegate));

        public MenuHeaderContent HeaderContent
        {
            get { return (MenuHeaderContent)GetValue(MenuHeaderView.HeaderContentProperty); }
            set { SetValue(MenuHeaderView.HeaderContentProperty, value); }
        }

        /// <summary>
        /// Protected so subclasses overriding SetContent or GetLabelFontSize can reach the title
        /// label; HeaderContent_PropertyChanged writes its FontSize directly, so an overriding
        /// SetContent must still assign it.
        /// </summary>
        protected Label label;

        private BueffelnImage menuButton = new BueffelnImage();
        private BueffelnImage infoButton = new BueffelnImage();

        /// <summary>
        /// Peak scale for both tap animations: a 40-unit icon grows to 52 before returning to scale
        /// 1.
        /// </summary>
        private const double scaleImageForAnimation = 1.3;
        /// <summary>
        /// Milliseconds for the menu button's grow step; the shrink step uses half of it, 60 ms.
        /// </summary>
        private const int timeForAnimationMenuButton = 120;

        public MenuHeaderView()
        {
            this.SetContent();
        }

        protected virtual void SetContent()
        {
            // Every binding in this method uses this view as source with a path through
            // HeaderContent, so replacing HeaderContent re-evaluates all of them without
            // rebuilding the layout.
            this.SetBinding(MenuHeaderView.BackgroundColorProperty, new Binding("HeaderContent.HeaderBackgroundColor", source: this));

            // all content is rendered into a grid
            Grid layout = new Grid
            {
                Margin = 5,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0
            };

            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Fixed 50-unit side columns around a star middle column: in a 360-wide view with the
            // margin of 5 on each side, the label column gets 350 - 100 = 250 units.
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });

            // button to toggle menu
            var menu = new Grid();
            menu.SetBinding(MenuHeaderView.BackgroundColorProperty, new Binding("HeaderContent.MenuButtonBackgroundColor", source: this));
            var menuTap = new TapGestureRecognizer();
            // The handler is async void and awaits the animation, so the menu action runs only
            // after the icon has shrunk back.
            menuTap.Tapped += this.TapMenuButton_Tapped;
            menu.GestureRecognizers.Add(menuTap);
            
            menuButton.SetBinding(Image.SourceProperty, new Binding("HeaderContent.MenuImage", source: this));
            menu.Children.Add(menuButton);
            // The menu button goes into the left column of the single row.
            layout.Children.Add(menu, 0, 0);

            // label for the navigation bar
            this.label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = BueffelnHelper.GetStyle().DefaultTextColorLight,
                FontSize = Fonts.HeaderFontSize
            };
            // The label starts at HeaderFontSize and is only resized once HeaderContent reports a
            // HeaderText change.
            label.SetBinding(Label.TextProperty, new Binding("HeaderContent.HeaderText", source: this));
            var labelTap = new TapGestureRecognizer();
            labelTap.Tapped += this.LabelTap_Tapped;
            label.GestureRecognizers.Add(labelTap);
            layout.Children.Add(label, 1, 0);

            // info button 
            var infoButtonLayout = new Grid();
            infoButtonLayout.SetBinding(MenuHeaderView.BackgroundColorProperty, new Binding("HeaderContent.MenuButtonBackgroundColor", source: this));
            // When hidden, the info column keeps its fixed 50-unit width, so the title stays
            // centered between equal side columns.
            infoButtonLayout.SetBinding(MenuHeaderView.IsVisibleProperty, new Binding("HeaderContent.IsInfoButtonVisible", source: this));
            var infoTap = new TapGestureRecognizer();
            infoTap.Tapped += this.TapInfoButton_Tapped;
            infoButtonLayout.GestureRecognizers.Add(infoTap);

            infoButton.SetBinding(Image.SourceProperty, new Binding("HeaderContent.InfoButtonIcon", source: this));
            infoButtonLayout.Children.Add(infoButton);
            layout.Children.Add(infoButtonLayout, 2, 0);

            this.Content = layout;
        }

        private void LabelTap_Tapped(object sender, EventArgs e)
        {
            // A title tap does nothing when no TapLabelAction is set, but HeaderContent itself
            // must be non-null here.
            this.HeaderContent.TapLabelAction?.Invoke();
        }

        private void HeaderContent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Names are compared as plain strings, so they must match the names MenuHeaderContent
            // passes when it raises PropertyChanged.
            if (e.PropertyName == "MenuType")
            {
                SetMenuButtonImage();
            }
            else if (e.PropertyName == "HeaderText")
            {
                this.label.FontSize = this.GetLabelFontSize();
            }
        }

        protected virtual double GetLabelFontSize()
        {
            // A 24-character title keeps HeaderFontSize, while one with 25 or more drops to
            // DefaultFontSize. HeaderText must be non-null when this runs.
            if(this.HeaderContent.HeaderText.Length < 25) return Fonts.HeaderFontSize;
            else return Fonts.DefaultFontSize;
        }

        /// <summary>
        /// Writes the chosen image back into HeaderContent.MenuImage, which menuButton displays
        /// through its Source binding.
        /// </summary>
        private void SetMenuButtonImage()
        {
            switch (this.HeaderContent.MenuType)
            {
                case MenuType.MenuButton:
                    this.HeaderContent.MenuImage = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Menu.MenuButton.png");
                    break;
                case MenuType.BackButton:
                // Back, return and search types all share the back-arrow image.
                case MenuType.ReturnButton:
                case MenuType.SearchButton:
                    this.HeaderContent.MenuImage = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Menu.MenuBackButton.png");
                    break;
                case MenuType.None:
                    this.HeaderContent.MenuImage = null;
                    break;
                // Other types, such as DataBaseUpdateButton, leave the current MenuImage
                // unchanged.
                default:
                    break;
            }
        }

        private async Task AnimateInfoButton()
        {
            // Any exception from reading HeaderContent or from the animation is swallowed, so the
            // caller still goes on to the tap action.
            try
            {
                // The duration comes from the content object, so each view can set its own; zero
                // or a negative value skips the animation.
                int duration = this.HeaderContent.TimeAnimationInfoButton;

                if (duration > 0)
                {
                    // The split always adds up to the full duration: 125 ms gives 62 ms up and 63
                    // ms down.
                    uint halfTime = (uint)(duration / 2.0);
                    uint remainingTime = (uint)duration - halfTime;

                    await infoButton.ScaleTo(MenuHeaderView.scaleImageForAnimation, halfTime);
                    await Task.Delay(10);
                    await infoButton.ScaleTo(1, remainingTime);
                }
            }
            catch (System.Exception) { }
        }

        private async void TapInfoButton_Tapped(object sender, EventArgs e)
        {
            // Awaited so InfoButtonAction starts only after both scale steps, about the configured
            // duration plus 10 ms.
            await this.AnimateInfoButton();
            this.HeaderContent.InfoButtonAction?.Invoke();
        }

        private async Task AnimateMenuButton()
        {
            try
            {
                // Grows over 120 ms with CubicOut, pauses 5 ms, then shrinks over 60 ms with
                // CubicIn, roughly 185 ms before the tap is handled.
                await this.menuButton.ScaleTo(MenuHeaderView.scaleImageForAnimation, MenuHeaderView.timeForAnimationMenuButton, Easing.CubicOut);
                await Task.Delay(5);
                await menuButton.ScaleTo(1, (uint)(MenuHeaderView.timeForAnimationMenuButton / 2.0), Easing.CubicIn);
            }
            catch (System.Exception) { }
        }

        private async void TapMenuButton_Tapped(object sender, EventArgs e)
        {
            await this.AnimateMenuButton();

            // The order of branches matters: database-update and search types are handled before
            // the view-key check, so they win even inside LernenView. Only after them does being
            // in LernenView override the back and return types.
            if (this.HeaderContent.MenuType == MenuType.DataBaseUpdateButton)
            {
                // Passes a callback that raises the menu-button event; the search branch below
                // passes none.
                OverlayHelper.ThrowHideOverlayCalledEvent(() =>
                {
                    MenuHelper.ThrowMenuButtonCalledEvent();
                }, null);
            }
            else if (this.HeaderContent.MenuType == MenuType.SearchButton)
            {
                OverlayHelper.ThrowHideOverlayCalledEvent(null, null);
            }
            else if (App.MainPageModel.ViewKey == "LernenView")
            {
                // Forces the type back to MenuButton before raising the event. If the content
                // raises PropertyChanged for MenuType, HeaderContent_PropertyChanged then swaps
                // the image.
                this.HeaderContent.MenuType = MenuType.MenuButton;
                // MenuHelper checks the current view's header content, not necessarily this one,
                // and skips the event when its type is None.
                MenuHelper.ThrowMenuButtonCalledEvent();
            }
            else if (this.HeaderContent.MenuType == MenuType.BackButton)
            {
                MenuHelper.ThrowBackButtonCalledEvent();
            }
            else if(this.HeaderContent.MenuType == MenuType.ReturnButton)
            {
                MenuHelper.ThrowReturnButtonCalledEvent();
            }
            else
            {
                MenuHelper.ThrowMenuButtonCalledEvent();
            }
        }

        /// <summary>
        /// Static callback for HeaderContentProperty: it attaches this view's handler to the new
        /// content's PropertyChanged and then sets the menu image, doing nothing for a null value.
        /// </summary>
        private static void HeaderContentProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is MenuHeaderContent)
            {
                ((MenuHeaderContent)newValue).PropertyChanged += ((MenuHeaderView)bindable).HeaderContent_PropertyChanged;
            }

            if (bindable is MenuHeaderView && newValue is MenuHeaderContent)
            {
                ((MenuHeaderView)bindable).SetMenuButtonImage();
            }
        }
    }
}

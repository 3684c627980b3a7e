/*
 * Base view that, once it is marked as the top view, wraps a page's content in a grid with a top
 * margin row, a menu header row and a content row. Setting Content only stores the inner view, and
 * the wrapper is rebuilt on each Content set and each SetIsTopView call. Header state lives in a
 * MenuHeaderContent created lazily by GetMenuHeaderContent. Its property changes show or hide the
 * header row and, on the main page, the status bar. Status bar visibility and the height of the
 * margin row are adjusted together, based on notch, orientation and platform.
 */
using System;
using System.ComponentModel;
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Menu;
using Xamarin.Forms;

namespace Bueffeln.Views
{
    public abstract class ViewBase : ContentView
    {
        private MenuHeaderContent menuHeaderContent;

        /// <summary>
        /// When false, GetContentView returns the inner content as it is and builds no grid. The
        /// PropertyChanged handler relies on that null grid to do nothing.
        /// </summary>
        private bool isTopView;

        /// <summary>
        /// Becomes true after the first SizeChanged, once OnSizeChanged has run.
        /// </summary>
        public bool ViewInitialized { get; set; }

        /// <summary>
        /// The main page uses its own ShowStatusBar flag, while other views copy the current
        /// visibility from the status bar handler.
        /// </summary>
        private bool isMainPage;

        /// <summary>
        /// A non-null value set through this property is forwarded to SetBackgroundImageSource. The
        /// callback ignores null values, so clearing the property leaves the current image in
        /// place.
        /// </summary>
        public static readonly BindableProperty BackgroundImageSourceProperty
            = BindableProperty.Create(nameof(BackgroundImageSource), typeof(ImageSource), typeof(ViewBase),
                                      null, propertyChanged: SetBackgroundImageSource);

        public bool BackgroundImageFullScreen { get; set; }

        public BackgroundImageView BackgroundImageView { get; private set; }

        private Grid grid;
        /// <summary>
        /// Header row height from the style, kept so the row can be restored after it has been
        /// hidden.
        /// </summary>
        private double menuHeaderHeight;
        /// <summary>
        /// First grid row, whose height is the top margin for a notch or the status bar. The spacer
        /// methods rewrite it.
        /// </summary>
        private RowDefinition headerMarginRow;
        private ContentViewSelector header;
        private View content;

        public ViewBase()
        {
            SizeChanged += ViewBase_SizeChanged;
        }

        /// <summary>
        /// The getter returns base.Content, which for a top view is the wrapper grid and not the
        /// view that was set.
        /// </summary>
        public new View Content
        {
            get => base.Content;
            set
            {
                content = value;
                base.Content = GetContentView();
            }
        }

        public ImageSource BackgroundImageSource
        {
            get => (ImageSource)GetValue(BackgroundImageSourceProperty);
            set => SetValue(BackgroundImageSourceProperty, value);
        }

        private static void SetBackgroundImageSource(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ViewBase view
                && newValue is ImageSource imageSource)
            {
                view.SetBackgroundImageSource(imageSource);
            }
        }

        public void SetBackgroundImageSource(ImageSource backgroundImageSource)
        {
            BackgroundImageSource = backgroundImageSource;
            // Before a wrapper exists, the image is only stored in the property, and
            // GetContentView applies it when it builds the grid.
            if (BackgroundImageView != null && backgroundImageSource != null)
            {
                BackgroundImageView.ChangeImage(backgroundImageSource, Aspect.AspectFill, BackgroundImageFullScreen);
            }
        }

        public void SetIsTopView(bool isTopView, bool isMainPage)
        {
            this.isTopView = isTopView;
            this.isMainPage = isMainPage;
            // Each call builds a new grid, header and background view around the stored content.
            base.Content = GetContentView();
        }

        public void SetHeaderText(string headerText)
        {
            GetMenuHeaderContent().HeaderText = headerText;
        }

        private View GetContentView()
        {
            if (!isTopView)
            {
                return content;
            }
            menuHeaderHeight = BueffelnHelper.GetStyle().HeaderHeight;
            // Notched devices reserve 30 units at the top by default.
            if (DeviceInformationHandler.DeviceInformation.HasNotch)
            {
                headerMarginRow = new RowDefinition() { Height = 30 };
            }
            else
            {
                headerMarginRow = new RowDefinition() { Height = 0 };
            }
            grid = new Grid
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                    {
                        headerMarginRow,
                        new RowDefinition  { Height  = menuHeaderHeight },
                        new RowDefinition { Height = GridLength.Star }
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                RowSpacing = 0
            };
            var headerGradientView = new BoxView()
            {
                BackgroundColor = BueffelnHelper.GetStyle().HeaderColor
            };
            // The header color box sits in the margin row, so the top margin shows the header
            // color.
            grid.Children.Add(headerGradientView, 0, 0);

            var backgroundImageView = new ContentViewSelector() { Key = "BackgroundImageView" };
            BackgroundImageView = (BackgroundImageView)backgroundImageView.Content;
            if (BackgroundImageSource != null)
            {
                BackgroundImageView.ChangeImage(BackgroundImageSource, Aspect.AspectFill, BackgroundImageFullScreen);
            }
            // The background image is added before the content and the header, so both of those
            // are drawn over it.
            grid.AddChild(backgroundImageView, 1, 0, 2, 1);
            grid.Children.Add(content, 0, 2);

            header = new ContentViewSelector();
            header.Key = "MenuHeaderView";
            grid.Children.Add(header, 0, 1);

            var menuHeaderContent = GetMenuHeaderContent();
            if (menuHeaderContent.ShowMenuHeader)
            {
                ShowMenuHeader();
            }
            else
            {
                HideMenuHeader();
            }

            // Views other than the main page follow the status bar state currently in effect
            // instead of their own flag.
            if (!isMainPage)
            {
                menuHeaderContent.ShowStatusBar = BueffelnHelper.GetService<IStatusBarHandler>(true).IsStatusBarVisible();
            }
            if (menuHeaderContent.ShowStatusBar)
            {
                BueffelnHelper.GetService<IStatusBarHandler>(true).ShowStatusBar();
                SetStatusBarSpacer();
            }
            else
            {
                BueffelnHelper.GetService<IStatusBarHandler>(true).HideStatusBar();
                HideStatusBarSpacer();
            }
            
            ((MenuHeaderView)header.Content).HeaderContent = menuHeaderContent;
            return grid;
        }

        /// <summary>
        /// Reads the menuHeaderContent field directly, so GetMenuHeaderContent must have run before
        /// this call. The status bar and the spacer are updated on the main thread.
        /// </summary>
        public void SetActive()
        {
            if (!isMainPage)
            {
                menuHeaderContent.ShowStatusBar = BueffelnHelper.GetService<IStatusBarHandler>(true).IsStatusBarVisible();
            }
            if (menuHeaderContent.ShowStatusBar)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    BueffelnHelper.GetService<IStatusBarHandler>(true).ShowStatusBar();
                    SetStatusBarSpacer();
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    BueffelnHelper.GetService<IStatusBarHandler>(true).HideStatusBar();
                    HideStatusBarSpacer();
                });
            }
        }

        private void ViewBase_SizeChanged(object sender, EventArgs e)
        {
            // The hook runs before the flag is set, so an override still sees ViewInitialized as
            // false on the first size change.
            OnSizeChanged(sender, e);
            ViewInitialized = true;
        }

        protected virtual void OnSizeChanged(object sender, EventArgs e)
        {

        }

        public MenuHeaderContent GetMenuHeaderContent()
        {
            // Created and subscribed only once, so later calls return the same instance and no
            // second handler is attached.
            if (menuHeaderContent == null)
            {
                menuHeaderContent = LoadMenuHeaderContent();
                menuHeaderContent.PropertyChanged += MenuHeaderContent_PropertyChanged;
            }
            return menuHeaderContent;
        }

        /// <summary>
        /// Does nothing until a top-view grid exists. ShowStatusBar changes are acted on only for
        /// the main page.
        /// </summary>
        private void MenuHeaderContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!isTopView || grid == null)
            {
                return;
            }
            switch (e.PropertyName)
            {
                case "ShowMenuHeader":
                    if (menuHeaderContent.ShowMenuHeader)
                    {
                        ShowMenuHeader();
                    }
                    else
                    {
                        HideMenuHeader();
                    }
                    break;
                case "ShowStatusBar":
                    if (isMainPage)
                    {
                        if (menuHeaderContent.ShowStatusBar)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                BueffelnHelper.GetService<IStatusBarHandler>(true).ShowStatusBar();
                                SetStatusBarSpacer();
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                BueffelnHelper.GetService<IStatusBarHandler>(true).HideStatusBar();
                                HideStatusBarSpacer();
                            });
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private void HideMenuHeader()
        {
            // Row 1 is the header row, and a height of 0 collapses it so the content moves up.
            grid.RowDefinitions[1].Height = 0;
            header.IsVisible = false;
        }

        private void ShowMenuHeader()
        {
            grid.RowDefinitions[1].Height = menuHeaderHeight;
            header.IsVisible = true;
        }

        private void SetStatusBarSpacer()
        {
            // Orientation comes from the view's own size, and wider than tall counts as landscape.
            var isLandscape = Height < Width;
            grid.Padding = new Thickness(0, 0, 0, 0);

            if (DeviceInformationHandler.DeviceInformation.HasNotch)
            {
                if (isLandscape)
                {
                    // In landscape the top margin is dropped. Except on StartView, the grid also
                    // gets a black background and 30 units of left and right padding.
                    headerMarginRow.Height = 0;
                    if (App.MainPageModel.ViewKey != "StartView")
                    {
                        grid.BackgroundColor = Color.Black;
                        grid.Padding = new Thickness(30, 0, 30, 0);
                    }
                }
                else
                {
                    if (!menuHeaderContent.ShowStatusBar)
                    {
                        headerMarginRow.Height = 30;
                    }
                    else
                    {
                        // Example: a notched phone in portrait with the status bar shown gets a
                        // 35-unit margin, and 30 with it hidden.
                        headerMarginRow.Height = 35;
                    }
                }
            }
            else
            {
                // Without a notch, space is reserved only on iOS with a visible status bar, and
                // that space is 20 units.
                if (menuHeaderContent.ShowStatusBar && "iOS" == Device.RuntimePlatform)
                {
                    headerMarginRow.Height = 20;
                }
                else
                {
                    headerMarginRow.Height = 0;
                }
            }
        }

        private void HideStatusBarSpacer()
        {
            if (DeviceInformationHandler.DeviceInformation.HasNotch)
            {
                headerMarginRow.Height = 30;
            }
            else
            {
                headerMarginRow.Height = 0;
            }
            // Clearing the padding removes the landscape side padding that SetStatusBarSpacer may
            // have set.
            grid.Padding = new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// Default header: text translated from the runtime type name, a back menu, and the style's
        /// header color for both the header and the menu button. Subclasses override this to change
        /// it.
        /// </summary>
        protected virtual MenuHeaderContent LoadMenuHeaderContent()
        {
            return new MenuHeaderContent()
            {
                HeaderText = BueffelnHelper.Translate(this.GetType().Name),
                MenuType = MenuType.Back,
                HeaderBackgroundColor = BueffelnHelper.GetStyle().HeaderColor,
                MenuButtonBackgroundColor = BueffelnHelper.GetStyle().HeaderColor
            };
        }

        public void SetInfoButtonAction(Action action, ImageSource icon = null, int timeAnimation = 400)
        {
            var menuHeaderContent = GetMenuHeaderContent();
            if (icon == null)
            {
                // When no icon is given, InfoButton.png from config is used.
                icon = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("InfoButton.png");
            }
            menuHeaderContent.InfoButtonAction = action;
            // The info button is shown only when an action is given, so passing null hides it.
            menuHeaderContent.IsInfoButtonVisible = action != null;
            menuHeaderContent.InfoButtonIcon = icon;
            menuHeaderContent.TimeAnimationInfoButton = timeAnimation;
        }

        protected void SetHeaderTransparent()
        {
            var menuHeaderContent = GetMenuHeaderContent();
            menuHeaderContent.HeaderBackgroundColor = BueffelnHelper.GetStyle().TransparentHeaderColor;
            menuHeaderContent.MenuButtonBackgroundColor = Color.Transparent;
        }
    }
}

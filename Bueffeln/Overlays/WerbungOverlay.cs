/*
 * Shows a web page from the static Link in a rounded frame over a tinted background, with a hint
 * label, a close image, a text and a button that raises the LernenView menu item. Each SizeChanged
 * picks a stacked or side-by-side placement and sets the frame's margins from the leftover space.
 * Navigation away from the current page, apart from some hosts, is cancelled and opened with
 * Launcher, and the overlay is hidden.
 */
using System;
using Bueffeln.Controls;
using Bueffeln.Menu;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.Overlays
{
    public class WerbungOverlay : OverlayBase
    {
        private Frame pageLayout;
        private Grid contentGrid;
        private Image closeWerbungImage;
        protected Label werbungHinweis;
        private WebView werbungView;
        protected Label werbungText;
        protected RoundedButton buyFullVersion;

        /// <summary>
        /// Fixed borders: 35 on top for the hint and close image, 10 at the bottom and 10 on each
        /// side; the grid and the margin maths both use them.
        /// </summary>
        private int verticalBorderSizeTop = 35;
        private int verticalBorderSizeBottom = 10;
        private int horizontalBorderSize = 10;

        private string currentUrl;

        public static View MsgView { get; set; }
        public static bool ShowMsgView100PercentHeight { get; set; }
        /// <summary>
        /// These are read at construction for the web view's size and source, so they must be set
        /// before the overlay is created; SizeChanged reads the size again.
        /// </summary>
        public static int WerbungHeight { get; set; }
        public static int WerbungWidth { get; set; }
        public static string Link { get; set; }
        public static bool ShowAdSize { get; set; }

        public WerbungOverlay()
        { 
            GetMenuHeaderContent().ShowMenuHeader = false;
            BackgroundColor = BueffelnHelper.GetStyle().OverlayBackgroundColor;
            SizeChanged += WerbungOverlay_SizeChanged;

            pageLayout = new Frame()
            {
                BorderColor = Color.White,
                CornerRadius = 12,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                Padding = 0,
            };
            contentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = 0,
                Margin = 0
            };
            // The rows are the top border, a star row for the ad, two auto rows for text and
            // button, and the bottom border; the columns are a border, two equal star columns and
            // a border.
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(verticalBorderSizeTop) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(verticalBorderSizeBottom) });

            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(horizontalBorderSize) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(horizontalBorderSize) });

            pageLayout.Content = contentGrid;
            werbungHinweis = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Text = BueffelnHelper.Translate("Werbung_Hinweis"),
                Margin = new Thickness(0, 2, 0, 2),
                FontSize = Fonts.TinyFontSize,
            };
            // Placements read as row, column, row span, column span; the hint runs along the top
            // row from the first content column to the right edge.
            GridExtension.AddChild(contentGrid, werbungHinweis, 0, 1, 1, 3);

            closeWerbungImage = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 50,
                HeightRequest = 50,
                BackgroundColor = Color.Transparent,
                TranslationY = -10,
                TranslationX = 10,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Controls.CloseButton_onlyblack.png")
            };
            // Tapping only raises OverlayHelper's hide event with null arguments; the overlay does
            // not remove itself.
            closeWerbungImage.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() =>
            {
                OverlayHelper.ThrowHideOverlayCalledEvent(null, null);
            }) });
            GridExtension.AddChild(contentGrid, closeWerbungImage, 0, 2, 2, 2);

            // Seeded with Link before the web view loads it, so the first navigation matches
            // currentUrl and stays in the view.
            currentUrl = Link;
               

            werbungView = new WebView()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = WerbungHeight,
                WidthRequest = WerbungWidth,
                BackgroundColor = Color.Transparent,
                Source = Link
            };
            werbungView.Navigating += WerbungView_Navigating;


            werbungText = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = BueffelnHelper.Translate("Werbung_Text"),
                Margin = new Thickness(0, 5, 0, 5),
                WidthRequest = 180,
            };

            buyFullVersion = new RoundedButton()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Text = BueffelnHelper.Translate("Werbung_BuyFullVersion"),
                WidthRequest = 180
            };
            buyFullVersion.Clicked += BuyFullVersion_Pressed;

            SetExtensionContent();
            Content = pageLayout;
        }

        /// <summary>
        /// Hook called from the constructor once every control exists and before Content is set. An
        /// override runs before its subclass's constructor body, so only that subclass's field
        /// initializers have run.
        /// </summary>
        protected virtual void SetExtensionContent()
        { }

        /// <summary>
        /// Raises the LernenView menu item for the current Thema's Bezeichnung; this handler does
        /// not hide the overlay.
        /// </summary>
        private void BuyFullVersion_Pressed(object sender, EventArgs e)
        {
            MenuHelper.ThrowMenuItemCalledEvent("LernenView", BueffelnHelper.GetService<IThemaAccess>(true).GetThema(false).Bezeichnung, false);
        }

       

        /// <summary>
        /// If the lock is already held, the handler returns without touching e.Cancel, so that
        /// navigation proceeds. Otherwise, a move whose source differs from currentUrl is cancelled
        /// and opened with Launcher without awaiting, and the overlay is hidden.
        /// </summary>
        private void WerbungView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            string handlerKey = "WerbungView_Navigating";
            if (BueffelnHelper.GetService<ILockHandler>(true).GetLock(handlerKey))
            {
                try
                {
                    // An unparsable URL throws here; the finally block still releases the lock.
                    var uri = new Uri(e.Url);
                    if (!(uri.Host.Contains("amazon") && !uri.Host.StartsWith("www.amazon")))
                    {
                        if (((UrlWebViewSource)e.Source).Url != currentUrl)
                        {
                            e.Cancel = true;

                            Launcher.OpenAsync(uri);

                            OverlayHelper.ThrowHideOverlayCalledEvent(null, null);
                            return;
                        }
                    }
                    // An allowed navigation moves currentUrl to the view's source, so later
                    // comparisons use that page.
                    currentUrl = ((UrlWebViewSource)((WebView)sender).Source).Url;
                    e.Cancel = false;
                }
                finally
                {
                    BueffelnHelper.GetService<ILockHandler>(true).ReleaseLock(handlerKey);
                }
            }
        }

        /// <summary>
        /// Stacks when the overlay is taller than wide, or when at least 40 units of height remain
        /// after the top border, the ad, 100 for text and button, and a 10 border.
        /// </summary>
        private void WerbungOverlay_SizeChanged(object sender, EventArgs e)
        {
            bool isStacked = true;
            // Breite ohne horizontalen Border
            double widthAvilable = Width - (horizontalBorderSize + horizontalBorderSize);
            // Höhe ohne vertikalen Border und ohne Text+Button   
            double heigthAvailable = Height - (verticalBorderSizeTop + WerbungHeight + 100 + horizontalBorderSize);
            // Stacked layout (banner above text and button) whenever the height is greater than
            // the width or at least 40 px are left over vertically.
            if ((Height > Width) || heigthAvailable >= 40)
            {
                if (WerbungWidth < 200)
                    widthAvilable -= 200;
                else
                    widthAvilable -= WerbungWidth;
            }
            else
            {
                // Side by side, the height needs the taller of the ad and 100, and the width needs
                // the ad plus 200 for the text column.
                isStacked = false;
                if (WerbungHeight < 100)
                    heigthAvailable = Height - (verticalBorderSizeTop + 100 + horizontalBorderSize);
                else
                    heigthAvailable = Height - (verticalBorderSizeTop + WerbungHeight + horizontalBorderSize);
                widthAvilable -= (WerbungWidth + 200);
            }


            // Remainders of 39 or less, negatives included, become 40, so each side keeps a margin
            // of about 20 even when the content does not fit.
            if (widthAvilable <= 39)
                widthAvilable = 40;
            if (heigthAvailable <= 39)
                heigthAvailable = 40;


            // Half the leftover goes on each side, centring the frame. For example, with a 400 by
            // 800 overlay and a 300 by 250 ad, 405 of the height is left and the layout stacks.
            // The width left is 380 − 300 = 80, so the margins are 40 and 202.5 and the frame is
            // 320 by 395.
            pageLayout.Margin = new Thickness(widthAvilable / 2, heigthAvailable / 2);

            // Stacked puts ad, text and button in rows 1–3 across both middle columns; side by
            // side puts the ad in the left column over rows 1–3, with text and button in the right
            // column.
            if (isStacked)
            {
                GridExtension.AddChild(contentGrid, werbungView, 1, 1, 1, 2);
                GridExtension.AddChild(contentGrid, werbungText, 2, 1, 1, 2);
                GridExtension.AddChild(contentGrid, buyFullVersion, 3, 1, 1, 2);
                if (ShowAdSize)
                {
                    // Largest ad that fits: width minus 60 (two 20s and both side borders), height
                    // minus 185 (two 20s, both borders and 100). The hint is rebuilt from the
                    // translation each time, so it never accumulates.
                    double maxWidth = Width - (20 + horizontalBorderSize + horizontalBorderSize + 20);
                    double maxHeight = Height - (20 + verticalBorderSizeTop + 100 + verticalBorderSizeBottom + 20);

                    werbungHinweis.Text = BueffelnHelper.Translate("Werbung_Hinweis") + " | max size h: " + maxHeight + " x w:" + maxWidth; 
                }
            }
            else
            {
                GridExtension.AddChild(contentGrid, werbungView, 1, 1, 3, 1);
                GridExtension.AddChild(contentGrid, werbungText, 1, 2, 1, 1);
                GridExtension.AddChild(contentGrid, buyFullVersion, 3, 2, 1, 1);
                if (ShowAdSize)
                {
                    double maxWidth = Width - (20 + horizontalBorderSize + 200 + horizontalBorderSize + 20);
                    double maxHeight = Height - (20 + verticalBorderSizeTop + verticalBorderSizeBottom + 20);

                    werbungHinweis.Text = BueffelnHelper.Translate("Werbung_Hinweis") + " | max size h: " + maxHeight + " x w:" + maxWidth;
                }

            }
        }
    }
}

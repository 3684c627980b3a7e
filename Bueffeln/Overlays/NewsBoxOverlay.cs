/*
 * Builds a centred message box over a dimmed overlay with a title, scrollable text, an optional
 * acceptance checkbox and an OK button. A second button for the link appears when Link is set.
 * Every setting comes from static properties that the constructor reads once, so callers set them
 * before creating the overlay, and they carry over to later instances. After layout, size changes
 * of the text label set the box height. Both buttons ask OverlayHelper to hide the overlay and
 * pass it a callback: OK runs the stored OkAction once, and the other button opens Link.
 */
using System;
using Bueffeln.Controls;
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;
using Bueffeln.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.Overlays
{
    internal class NewsBoxOverlay : OverlayBase
    {
        #region Properties
        /// <summary>
        /// Read only in the constructor. Null or empty gives a single OK button across the full
        /// width; any other value splits the bottom row into a link button and OK.
        /// </summary>
        public static string Link { get; set; }
        public static string Title { get; set; }
        public static string Text { get; set; }
        /// <summary>
        /// Runs once per press of OK; RunOkAction clears it before running it so it is not repeated
        /// on a later box.
        /// </summary>
        public static Action OkAction { get; set; }
        /// <summary>
        /// When set, NewsBoxOverlay_SizeChanged takes the box height from this view instead of from
        /// the text label.
        /// </summary>
        public static View MsgView { get; set; }
        /// <summary>
        /// Has an effect only when MsgView is set: the view then requests 90 percent of the overlay
        /// height minus 100.
        /// </summary>
        public static bool ShowMsgView100PercentHeight { get; set; }
        /// <summary>
        /// When true, the OK button starts disabled and is enabled only while the checkbox is
        /// checked.
        /// </summary>
        public static bool WithCheckbox { get; set; }
        #endregion Properties

        #region Private Properties
        private MessageBoxBackground background;
        private Grid messageBoxContent;
        private Label text;
        #endregion Private Properties

        #region Konstruktor
        public NewsBoxOverlay()
        {
            GetMenuHeaderContent().MenuType = MenuType.ProgressOverlay;
            var buttonBackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;
            BackgroundColor = BueffelnHelper.GetStyle().OverlayBackgroundColor;
            var absoluteLayout = new AbsoluteLayout();

            #region Grid
            // Four rows hold the title (50), the text (Auto), the separator (5) and the buttons
            // (36). Two equal star columns let two buttons share the bottom row.
            messageBoxContent = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = 50
                    },
                    new RowDefinition
                    {
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                        Height = new GridLength(1, GridUnitType.Auto)
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
                    },
                    new RowDefinition
                    {
                        Height = 5
                    },
                    new RowDefinition
                    {
                        Height = 36
                    }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                        Width = new GridLength(1, GridUnitType.Star)
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
                    },
                    new ColumnDefinition
                    {
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                        Width = new GridLength(1, GridUnitType.Star)
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
                    }
                },
            };
            // Centred, 85 percent of the overlay width, with a fixed starting height of 200 until
            // NewsBoxOverlay_SizeChanged sets a measured height.
            absoluteLayout.Children.Add(
                messageBoxContent,
                new Rectangle(0.5, 0.5, 0.85, 200),
                AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            #endregion Grid

            #region Background
            background = new MessageBoxBackground();
            // Added first so it lies behind the other children, spanning all four rows and both
            // columns.
            messageBoxContent.AddChild(background, 0, 0, 4, 2);
            #endregion Background

            #region Title
            var title = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Fonts.TitleFontSize,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 15, 10, 5),
                Text = Title,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            messageBoxContent.AddChild(title, 0, 0, 1, 2);
            #endregion Title

            #region text
            var textStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            // Kept as a field because the size handler reads its width and height.
            text = new Label
            {
                Text = Text
            };
            // The box height depends on the label's measured size, so it is recomputed each time
            // the label is laid out again.
            text.SizeChanged += NewsBoxOverlay_SizeChanged;
            textStackLayout.Children.Add(text);
            StackLayout stackLayoutCheckbox = new StackLayout()
            {
                Margin = new Thickness(0, 10, 0, 10),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };

            // Placed in the layout only when WithCheckbox is set.
            Bueffeln.Controls.CheckBox checkBox = new Bueffeln.Controls.CheckBox()
            {
                WidthRequest = 30,
                HeightRequest = 30,
                MinimumWidthRequest = 30,
                Checked = false,
            };

            if (WithCheckbox)
            {
                stackLayoutCheckbox.Children.Add(checkBox);

                var labelToLeft = new Label
                {
                    Text = BueffelnHelper.Translate("Accept_Text")
                };

                stackLayoutCheckbox.Children.Add(labelToLeft);
            }

            // The checkbox row is added even when it is empty, so its 10-unit top and bottom
            // margins still add space under the text.
            textStackLayout.Children.Add(stackLayoutCheckbox);
            var content = new ScrollView
            {
                IsEnabled = true,
                Margin = new Thickness(10, 0, 10, 5),
                Content = textStackLayout
            };

            // Lets long text scroll inside its row once the box height is capped.
            messageBoxContent.AddChild(content, 1, 0, 1, 2);
            #endregion text

            #region ok Button
            // Starts disabled while acceptance is required, so the box cannot be confirmed until
            // the checkbox is checked.
            var okImageButton = new Button
            {
                Text = BueffelnHelper.Translate("ok"),
                IsEnabled = !WithCheckbox,
                TextColor = BueffelnHelper.GetStyle().DefaultTextColor,
                StyleId = "DefaultButtonStyle",
                BackgroundColor = buttonBackgroundColor
            };

            var mehrButton = new Button
            {
                Text = BueffelnHelper.Translate("mehr"),
                TextColor = BueffelnHelper.GetStyle().DefaultTextColor,
                StyleId = "DefaultButtonStyle",
                BackgroundColor = buttonBackgroundColor
            };

            okImageButton.Clicked += OkButton_Clicked;
            mehrButton.Clicked += MehrButton_Clicked;

            if (WithCheckbox)
            {
                // Follows the checkbox state, so unchecking disables OK again.
                checkBox.OnCheckedChanged += (s,e) => { okImageButton.IsEnabled = checkBox.Checked; };
            }

            var bottomLine = new SeparatorLine(true, true);
            messageBoxContent.AddChild(bottomLine, 2, 0, 1, 2);

            // Without a link, OK spans both columns. With a link, the link button takes column 0
            // and OK takes column 1. A separator one unit wide, aligned to the end of column 0 in
            // row 3, divides them.
            if (string.IsNullOrEmpty(Link))
            {
                messageBoxContent.AddChild(okImageButton, 3, 0, 1, 2);
            }
            else
            {
                messageBoxContent.AddChild(okImageButton, 3, 1, 1, 1);
                messageBoxContent.AddChild(mehrButton, 3, 0, 1, 1);
                var seperationline = new SeparatorLine(true, true)
                {
                    WidthRequest = 1,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                messageBoxContent.Children.Add(seperationline, 0, 3);
            }
            #endregion ok Button

            Content = absoluteLayout;
        }

        /// <summary>
        /// Derives the box height from the content. With MsgView, the height is that view's height
        /// plus 100 for the title, separator and buttons. Otherwise it is the text height plus 150,
        /// capped at 90 percent of the overlay height.
        /// </summary>
        private void NewsBoxOverlay_SizeChanged(object sender, EventArgs e)
        {
            if (MsgView != null)
            {
                if (ShowMsgView100PercentHeight)
                {
                    // Example: an overlay height of 800 gives a request of 720 - 100 = 620.
                    MsgView.HeightRequest = (Height* 0.9) - 100;
                }

                var heigt = MsgView.Height + 100;
                AbsoluteLayout.SetLayoutBounds(messageBoxContent, new Rectangle(0.5, 0.5, 0.85, heigt));
                return;
            }

            // Width stays -1 until the label is first laid out, so the height is set only once it
            // has a real size.
            if (text.Width > -1)
            {
                // Example: an overlay height of 800 caps the box at 720. A text height of 300
                // gives 450; a text height of 700 gives 720, and the text scrolls.
                var heigt = Math.Min(text.Height + 150, Height * 0.9);
                AbsoluteLayout.SetLayoutBounds(messageBoxContent, new Rectangle(0.5, 0.5, 0.85, heigt));
            }
        }
        #endregion Konstruktor

        #region Events
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            // RunOkAction is passed as the callback of the hide request instead of being run
            // directly here.
            OverlayHelper.ThrowHideOverlayCalledEvent(() => 
            {
                RunOkAction();
            });
        }

        private void MehrButton_Clicked(object sender, EventArgs e)
        {
            OverlayHelper.ThrowHideOverlayCalledEvent(() => 
            {
                OpenUri(Link);
            });
        }

        /// <summary>
        /// new Uri throws for a null or malformed string. That exception is caught and reported
        /// together with the string.
        /// </summary>
        private void OpenUri(string uri)
        {
            try
            {
                Launcher.OpenAsync(new Uri(uri));
            }
            catch(Exception e)
            {
                ExceptionHandler.ReportBackgroundException(e, "Invalid Uri in News: " + uri);
            }
        }

        private void RunOkAction()
        {
            // Clearing before invoking means that an OkAction which opens another box and sets a
            // new OkAction keeps that new action.
            var okAction = OkAction;
            OkAction = null;
            okAction?.Invoke();
        }
        #endregion Events
    }
}

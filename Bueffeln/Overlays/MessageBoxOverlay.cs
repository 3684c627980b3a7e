/*
 * Builds a modal message box overlay whose title, body, buttons and callbacks all come from static
 * properties that must be set before the constructor runs. The constructor places a centred grid
 * (title row, content row, an optional checkbox row, then a button row) inside an AbsoluteLayout.
 * It can add a confetti backdrop or a Bueffel image, and it wires the buttons for the chosen
 * MessageBoxType to the yes, no or third handler. The size-changed handler then resizes the grid
 * to fit the text or custom view, capped near 90% of the overlay height. A button press plays a
 * sound, clears all three static callbacks and runs the chosen one, either directly or through the
 * overlay hide event. Because the configuration is static, only one set exists at a time, and
 * several properties are read again after construction.
 */
using System;
using System.Threading.Tasks;
using Bueffeln.Controls;
using Bueffeln.Dtos.Enums;
using Xamarin.Forms;
using CheckBox = Bueffeln.Controls.CheckBox;

namespace Bueffeln.Overlays
{
    public class MessageBoxOverlay : OverlayBase
    {
        /// <summary>
        /// Assigned only when Text is non-empty; the size handler treats null here as the signal to
        /// size around MsgView instead.
        /// </summary>
        private Label text;
        public static string Title { get; set; }
        /// <summary>
        /// Takes precedence over MsgView when both are set, and is shown in a scroll view that only
        /// scrolls when it overflows.
        /// </summary>
        public static string Text { get; set; }
        public static bool ConfettiBackground { get; set; }
        /// <summary>
        /// Read again by the size handler, so changing it while a box is open changes how that box
        /// is sized.
        /// </summary>
        public static bool Bueffel { get; set; }
        public static bool HideStatusbar { get; set; }
        public static bool HideMenuHeader { get; set; }
        /// <summary>
        /// Used only when Text is null or empty; its HeightRequest plus 120 becomes the box height.
        /// </summary>
        public static View MsgView { get; set; }


        /// <summary>
        /// Picks the grid's row layout and the button set, and is read again by the size handler to
        /// add extra height for HandyWetter.
        /// </summary>
        public static MessageBoxType MessageBoxType { get; set; }
        /// <summary>
        /// All three actions are set to null on any button press, so callers must assign them again
        /// for every box.
        /// </summary>
        public static Action MessageBoxResult_YesAction { get; set; }
        public static Action MessageBoxResult_NoAction { get; set; }
        public static Action MessageBoxResult_ThirdAction { get; set; }
        /// <summary>
        /// When true, the chosen action is handed to the overlay hide event instead of running at
        /// once.
        /// </summary>
        public static bool HideOverlayAfterButtonClick { get; set; }
        public static bool ShowMsgView100PercentHeight { get; set; }

        public static bool RequireCheckBoxForOk { get; set; }

        /// <summary>
        /// Row index of the button row: 3 for HandyWetter (which has the extra checkbox row),
        /// otherwise 2. The row just above it gets the bottom separator.
        /// </summary>
        int LINE_BUTTONS = 3;
        Grid messageBoxContent;
        MessageBoxBackground background;
        /// <summary>
        /// Either the scroll view from CreateTextView or MsgView itself; the size handler toggles
        /// its IsEnabled to allow scrolling.
        /// </summary>
        View msgContent;
        FullscreenImage backgroundImage;
        BueffelnImage bueffelnImage;
        public MessageBoxOverlay()
        {

            // Header changes are applied before any layout is built.
            if (HideStatusbar)
            {
                DoHideStatusbar();
            }
            if (HideMenuHeader)
            {
                DoHideMenuHeader();
            }

            LINE_BUTTONS = MessageBoxType == MessageBoxType.HandyWetter ? 3 : 2;

            GetMenuHeaderContent().MenuType = MenuType.Unknown;


            // Every button uses this colour as its fill.
            var defaultColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;

            BackgroundColor = BueffelnHelper.GetStyle().OverlayBackgroundColor;


            AbsoluteLayout l = new AbsoluteLayout();
            // Added to the layout first so it sits behind the message box; SizeProportional with
            // width and height 1 makes it fill the overlay.
            if (ConfettiBackground)
            {
                backgroundImage = new FullscreenImage();
                backgroundImage.ImageWidth = 323;
                backgroundImage.ImageHeight = 700;
                backgroundImage.Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("bueffelnconfetti.gif");

                l.Children.Add(backgroundImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.SizeProportional);
            }
            if (MessageBoxType == MessageBoxType.HandyWetter)
            {
                LINE_BUTTONS = 3;
                // Rows: 50 for the title, star for the content, 60 for the acceptance checkbox, 50
                // for the buttons.
                messageBoxContent = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    RowDefinitions =
                     {
                        new RowDefinition { Height = 50},
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                        new RowDefinition { Height = 60},
                        new RowDefinition { Height = 50},
                     },
                    ColumnDefinitions =
                     {
                          new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                          new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                     }
                };
            }
            else
            {
                LINE_BUTTONS = 2;
                // Rows: 50 for the title, star for the content, 50 for the buttons.
                messageBoxContent = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    RowDefinitions =
                     {
                        new RowDefinition { Height = 50},
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
                        new RowDefinition { Height = 50}
                     },
                    ColumnDefinitions =
                     {
                         new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                         new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                     }
                };
            }
            // Centred at 85% of the overlay width with an absolute height of 200; that height is
            // only a placeholder until the size handler sets the real bounds.
            l.Children.Add(messageBoxContent, new Rectangle(0.5, 0.5, 0.85, 200), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);


            background = new MessageBoxBackground();

            // Spans every row and both columns. It is added before the other children so they draw
            // over it.
            messageBoxContent.AddChild(background, 0, 0, messageBoxContent.RowDefinitions.Count, 2);

            if (Bueffel)
            {
                bueffelnImage = new BueffelnImage();
                bueffelnImage.Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("bueffel_textbox.png");
                // The image's size feeds into the box height, so its resizes also trigger a
                // recalculation.
                bueffelnImage.SizeChanged += MessageBoxOverlay_SizeChanged;
                bueffelnImage.Margin = new Thickness(0, 1, 0, 0);
                bueffelnImage.WidthRequest = 185;
                bueffelnImage.HeightRequest = 196;
                bueffelnImage.VerticalOptions = LayoutOptions.End;
                bueffelnImage.HorizontalOptions = LayoutOptions.End;
                // Covers the whole grid and is anchored bottom-right; the size handler later moves
                // it upward so it pokes out above the box.
                messageBoxContent.AddChild(bueffelnImage, 0, 0, messageBoxContent.RowDefinitions.Count, 2);
            }
            Label title = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Fonts.TitleFontSize,
                FontAttributes = FontAttributes.Bold,
                FontFamily = BueffelnHelper.GetService<IConfigurationHandler>().GetFontName2(),
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15, 15, 15, 5),
                Text = Title,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            // Sits in row 0 across both columns; TailTruncation keeps a long title on one line
            // with an ellipsis.
            messageBoxContent.AddChild(title, 0, 0, 1, 2);

            SeparatorLine topSeparator = new SeparatorLine(true, true) { Margin = new Thickness(25, 0) };
            messageBoxContent.AddChild(topSeparator, 0, 0, 1, 2);
            // Text wins when both Text and MsgView are set.
            if (!string.IsNullOrEmpty(Text))
            {
                msgContent = CreateTextView();

            }
            else if (MsgView != null)
            {
                msgContent = MsgView;

                // When the custom view resizes, the layout is recalculated while the overlay's own
                // SizeChanged subscription is detached, and the subscription is reattached
                // afterwards.
                msgContent.SizeChanged += (s, e) =>
                {
                    SizeChanged -= MessageBoxOverlay_SizeChanged;
                    MessageBoxOverlay_SizeChanged(s, e);
                    SizeChanged += MessageBoxOverlay_SizeChanged;
                };
            }
            // The content always goes in row 1, across both columns.
            messageBoxContent.AddChild(msgContent, 1, 0, 1, 2);

            SeparatorLine bottomSeparator;
            // The switch has no default case, so a type not listed here gets no buttons.
            switch (MessageBoxType)
            {
                case MessageBoxType.Question:
                    {
                        Grid jaButton = GetButton(BueffelnHelper.Translate("ja"), defaultColor, JaButton_Clicked);
                        // Grid.Children.Add takes column first, then row, so this is column 0 of
                        // the button row.
                        messageBoxContent.Children.Add(jaButton, 0, LINE_BUTTONS);

                        Grid neinButton = GetButton(BueffelnHelper.Translate("nein"), defaultColor, NeinButton_Clicked);
                        messageBoxContent.Children.Add(neinButton, 1, LINE_BUTTONS);

                        // A 1-unit-wide line aligned to the right edge of the left cell, which
                        // acts as a vertical divider between the two buttons.
                        var separator = new SeparatorLine(true, true) { WidthRequest = 1, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.FillAndExpand };
                        messageBoxContent.Children.Add(separator, 0, LINE_BUTTONS);
                        break;
                    }
                case MessageBoxType.OkCancel:
                    {
                        // OK maps to the yes action and cancel to the no action, just as in the
                        // Question layout.
                        Grid okButton = GetButton(BueffelnHelper.Translate("ok"), defaultColor, JaButton_Clicked);
                        messageBoxContent.Children.Add(okButton, 0, LINE_BUTTONS);

                        Grid cancelButton = GetButton(BueffelnHelper.Translate("abbrechen"), defaultColor, NeinButton_Clicked);
                        messageBoxContent.Children.Add(cancelButton, 1, LINE_BUTTONS);

                        var separator = new SeparatorLine(true, true) { WidthRequest = 1, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.FillAndExpand };
                        messageBoxContent.Children.Add(separator, 0, LINE_BUTTONS);
                        break;
                    }
                case MessageBoxType.RetryCancel:
                    {
                        Grid retryButton = GetButton(BueffelnHelper.Translate("Retry"), defaultColor, JaButton_Clicked);
                        messageBoxContent.Children.Add(retryButton, 0, LINE_BUTTONS);

                        Grid cancelButton = GetButton(BueffelnHelper.Translate("abbrechen"), defaultColor, NeinButton_Clicked);
                        messageBoxContent.Children.Add(cancelButton, 1, LINE_BUTTONS);

                        var separator = new SeparatorLine(true, true) { WidthRequest = 1, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.FillAndExpand };
                        messageBoxContent.Children.Add(separator, 0, LINE_BUTTONS);
                        break;
                    }
                case MessageBoxType.HandyWetter:
                    {
                        // OK starts disabled and is enabled only while the acceptance checkbox is
                        // checked.
                        Grid jaButton = GetButton(BueffelnHelper.Translate("ok"), defaultColor, JaButton_Clicked);
                        jaButton.IsEnabled = false;
                        var stackLayout = new StackLayout() { Margin = new Thickness(0, 10, 0, 0), Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
                        CheckBox checkBox = new CheckBox { WidthRequest = 30, HeightRequest = 30, MinimumWidthRequest = 30, Checked = false };
                        stackLayout.Children.Add(checkBox);
                        stackLayout.Children.Add(new Label { Margin = new Thickness(0, 2, 0, 0), Text = BueffelnHelper.Translate("Accept_Text") });
                        // Unchecking the box disables OK again, so the button always mirrors the
                        // checkbox.
                        checkBox.OnCheckedChanged += (s, e) =>
                        {
                            jaButton.IsEnabled = checkBox.Checked;
                        };
                        // Goes in row 2, the 60-high row just above the buttons.
                        messageBoxContent.AddChild(stackLayout, LINE_BUTTONS - 1, 0, 1, 2);


                        messageBoxContent.Children.Add(jaButton, 0, LINE_BUTTONS);

                        Grid neinButton = GetButton(BueffelnHelper.Translate("abbrechen"), defaultColor, NeinButton_Clicked);
                        messageBoxContent.Children.Add(neinButton, 1, LINE_BUTTONS);

                        var separator = new SeparatorLine(true, true) { WidthRequest = 1, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.FillAndExpand };
                        messageBoxContent.Children.Add(separator, 0, LINE_BUTTONS);
                        break;
                    }
                case MessageBoxType.Info:
                    {
                        // A single OK button across both columns; it runs the yes action.
                        Grid infoButton = GetButton(BueffelnHelper.Translate("ok"), defaultColor, JaButton_Clicked);
                        messageBoxContent.AddChild(infoButton, LINE_BUTTONS, 0, 1, 2);
                        break;
                    }
                case MessageBoxType.Hint:
                    {
                        // A single cancel button across both columns; it runs the no action.
                        Grid neinButton = GetButton(BueffelnHelper.Translate("abbrechen"), defaultColor, NeinButton_Clicked);
                        messageBoxContent.AddChild(neinButton, LINE_BUTTONS, 0, 1, 2);
                        break;
                    }
                case MessageBoxType.Error:
                    {
                        // In this layout the left "report error" button runs the yes action and
                        // the right OK button runs the no action.
                        Grid erorButton = GetButton(BueffelnHelper.Translate("FehlerMelden"), defaultColor, JaButton_Clicked);
                        messageBoxContent.Children.Add(erorButton, 0, LINE_BUTTONS);

                        Grid infoButton = GetButton(BueffelnHelper.Translate("ok"), defaultColor, NeinButton_Clicked);
                        messageBoxContent.Children.Add(infoButton, 1, LINE_BUTTONS);

                        var separator = new SeparatorLine(true, true) { WidthRequest = 1, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.FillAndExpand };
                        messageBoxContent.Children.Add(separator, 0, LINE_BUTTONS);
                        break;
                    }
                case MessageBoxType.RateApp:
                    {
                        //Layout
                        var buttonsGrid = new Grid
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            ColumnSpacing = 0,
                            RowSpacing = 0,
                            RowDefinitions =
                                     {
                                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                                     },
                            ColumnDefinitions =
                                     {
                                          new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                                          new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                                          new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                                     }
                        };
                        // A nested three-column grid takes the whole button row so that three
                        // buttons fit where the other types have two.
                        messageBoxContent.AddChild(buttonsGrid, LINE_BUTTONS, 0, 1, 2);


                        //Buttons
                        Grid rateButton = GetButton(BueffelnHelper.Translate("RA_Button_RateApp"), defaultColor, JaButton_Clicked);
                        // Rate runs the yes action, remind-later runs the third action and
                        // don't-rate runs the no action.
                        buttonsGrid.AddChild(rateButton, 0, 0);

                        Grid remindButton = GetButton(BueffelnHelper.Translate("RA_Button_RemindLater"), defaultColor, ThirdButton_Clicked);
                        buttonsGrid.AddChild(remindButton, 0, 1);

                        Grid neverButton = GetButton(BueffelnHelper.Translate("RA_Button_DontRate"), defaultColor, NeinButton_Clicked);
                        buttonsGrid.AddChild(neverButton, 0, 2);

                        //Lines
                        var separator = new SeparatorLine(true, true) { WidthRequest = 1, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.FillAndExpand };
                        // Dividers at the right edges of columns 0 and 1 separate the three
                        // buttons.
                        buttonsGrid.Children.Add(separator, 0, 0);

                        var separator2 = new SeparatorLine(true, true) { WidthRequest = 1, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.FillAndExpand };
                        buttonsGrid.Children.Add(separator2, 1, 0);
                        break;
                    }
            }


            bottomSeparator = new SeparatorLine(true, true) { Margin = new Thickness(25, 0) };
            // For HandyWetter this is row 2 (the checkbox row); for the other types it is row 1
            // (the content row).
            messageBoxContent.AddChild(bottomSeparator, LINE_BUTTONS - 1, 0, 1, 2);


            Content = l;

            // Subscribed only after every view the handler reads has been created.
            SizeChanged += MessageBoxOverlay_SizeChanged;


        }

        /// <summary>
        /// Wraps the label in a scroll view that starts disabled. The size handler enables it only
        /// when the text needs more height than the box may take.
        /// </summary>
        private View CreateTextView()
        {
            text = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Fonts.DefaultFontSize,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = Text
            };



            // The label's measured height drives the box height, so every label resize triggers a
            // recalculation.
            text.SizeChanged += MessageBoxOverlay_SizeChanged;

            ScrollView scrollview = new ScrollView() { IsEnabled = false, Margin = new Thickness(25, 10, 25, 15) };
            scrollview.Content = text;
            return scrollview;
        }

        /// <summary>
        /// Sets the grid's bounds so the box fits its content. There are two paths: a custom
        /// MsgView, or the text label once it has a measured width.
        /// </summary>
        private void MessageBoxOverlay_SizeChanged(object sender, EventArgs e)
        {
            // Custom-view path. The box height is the view's requested height plus 120 for the
            // surrounding rows and margins.
            if (text == null && MsgView != null)
            {
                if (ShowMsgView100PercentHeight)
                {
                    // Example: with an overlay 800 high, HeightRequest becomes 800 × 0.9 − 120 =
                    // 600, so the box is 720, which is 90% of the overlay.
                    MsgView.HeightRequest = Height * 0.9 - 120;
                }
                var msgViewHeight = MsgView.HeightRequest + 120;
                AbsoluteLayout.SetLayoutBounds(messageBoxContent, new Rectangle(0.5, 0.5, 0.85, msgViewHeight));
            }
            else if (text.Width > -1)
            {
                // Xamarin reports a width of -1 before the first layout pass, so this path only
                // runs once the label has been measured.
                double textHeight = text.Height;
                if (MessageBoxType == MessageBoxType.HandyWetter)
                {
                    // The fixed allowance for title, buttons and margins is 150, or 190 when the
                    // extra checkbox row is present.
                    textHeight += 190;
                }
                else
                {
                    textHeight += 150;
                }

                double height;
                if (Bueffel)
                {
                    // Moves the image up by 77.4% of its height; at a height of 196 that is about
                    // −151.7. The value depends only on the image's height, so repeat calls give
                    // the same result.
                    bueffelnImage.TranslationY = -bueffelnImage.Height * 0.774;
                    // Keeps the width at a 340:320 ratio to the height, so a height of 196 gives
                    // about 208.3.
                    bueffelnImage.WidthRequest = bueffelnImage.Height * 340 / 320;

                    // The negative translation shrinks the cap. With an overlay 800 high and an
                    // image 196 high: 720 − 151.7 = 568.3. A label 300 high gives 450, which fits;
                    // a label 500 high gives 650, which is capped to 568.3.
                    height = Math.Min(textHeight, this.Height * 0.9 + bueffelnImage.TranslationY);
                }
                else
                {
                    height = Math.Min(textHeight, this.Height * 0.9);
                }
                // Scrolling is enabled only when the cap cut the height below what the text needs.
                if (height < textHeight)
                {
                    msgContent.IsEnabled = true;
                }
                else
                {
                    msgContent.IsEnabled = false;
                }
                // Only the height changes here; the box stays centred at 85% of the overlay width.
                AbsoluteLayout.SetLayoutBounds(messageBoxContent, new Rectangle(0.5, 0.5, 0.85, height));
            }
        }

        /// <summary>
        /// Builds a button from three layers in a grid: a rounded canvas rectangle filled with
        /// backgroundcolor, a hidden light-green highlight, and the label on top.
        /// </summary>
        private Grid GetButton(string text, Color backgroundcolor, EventHandler clickHandler)
        {
            Grid innerGrid = new Grid();
            Label label = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize,
                Text = text
            };

            XamarinCanvasView backgroundbutton = new XamarinCanvasView();
            // The drawing area is inset 2 units on each side and 1 at the bottom, with corner
            // radius 12, and is computed from the canvas's current size at draw time.
            var cornerRectangle = new XamarinCanvasView.RectangleElement(backgroundbutton) { BorderRadius = 12, DrawingArea = () => new Rectangle(2, 0, backgroundbutton.Width - 4, backgroundbutton.Height - 1), CanvasDrawMode = XamarinCanvasView.CanvasDrawMode.Fill, FillColor = backgroundcolor };
            backgroundbutton.CanvasElements.Add(cornerRectangle);
            innerGrid.Children.Add(backgroundbutton);
            var hightlightGrid = new Grid()
            {
                Margin = new Thickness(7, 5, 8, 7),
                BackgroundColor = BueffelnHelper.GetStyle().LightGreen,
                IsVisible = false
            };
            innerGrid.Children.Add(hightlightGrid);
            innerGrid.Children.Add(label);

            TapGestureRecognizer gr = new TapGestureRecognizer();
            // A tap shows the highlight on the main thread, waits 200 ms so it can be seen, then
            // calls the handler with the tap's sender and arguments.
            gr.Tapped += async (s, e) =>
            {
                Device.BeginInvokeOnMainThread(new Action(() =>
                {
                    hightlightGrid.IsVisible = true;
                }));
                await Task.Delay(200);
                clickHandler(s, e);
            };
            innerGrid.GestureRecognizers.Add(gr);
            return innerGrid;
        }


        public void DoHideStatusbar()
        {
            SetHeaderContent();
        }
        public void DoHideMenuHeader()
        {
            GetMenuHeaderContent().ShowMenuHeader = false;
        }

        /// <summary>
        /// Plays the click sound before running the no action.
        /// </summary>
        private void NeinButton_Clicked(object sender, EventArgs e)
        {
            BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.ButtonClicked);
            if (HideOverlayAfterButtonClick)
            {
                // The no action is wrapped and passed to the hide event rather than run here.
                OverlayHelper.ThrowHideOverlayCalledEvent(() => { RunNoAction(); });
            }
            else
            {
                RunNoAction();
            }

        }

        /// <summary>
        /// Clears all three actions so they cannot fire from a later box, then runs the no action
        /// once; callbacks that it assigns for a follow-up box stay.
        /// </summary>
        private void RunNoAction()
        {
            // MessageBoxResult_NoAction is read as an argument before RunAfterClearingActions sets
            // it to null, so the captured delegate still runs.
            RunAfterClearingActions(MessageBoxResult_NoAction);
        }

        /// <summary>
        /// Static, because the callbacks are static and shared by every instance.
        /// </summary>
        private static void RunAfterClearingActions(Action action)
        {
            // All three are cleared before the invoke, so an action may assign new callbacks for a
            // follow-up box without them being wiped.
            MessageBoxResult_NoAction = null;
            MessageBoxResult_YesAction = null;
            MessageBoxResult_ThirdAction = null;
            action?.Invoke();
        }

        private void JaButton_Clicked(object sender, EventArgs e)
        {
            // Plays the click sound, then runs the yes action directly or through the hide event,
            // following the same pattern as NeinButton_Clicked.
            BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.ButtonClicked);
            if (HideOverlayAfterButtonClick)
            {
                OverlayHelper.ThrowHideOverlayCalledEvent(() => { RunYesAction(); });
            }
            else
            {
                RunYesAction();
            }
        }

        /// <summary>
        /// Same rule as RunNoAction: all three actions are cleared, then the yes action runs.
        /// </summary>
        private void RunYesAction()
        {
            RunAfterClearingActions(MessageBoxResult_YesAction);
        }

        /// <summary>
        /// Wired only by the RateApp remind-later button. It follows the same sound-then-run
        /// pattern as the other two handlers.
        /// </summary>
        private void ThirdButton_Clicked(object sender, EventArgs e)
        {
            BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.ButtonClicked);
            if (HideOverlayAfterButtonClick)
            {
                OverlayHelper.ThrowHideOverlayCalledEvent(() => { RunThirdAction(); });
            }
            else
            {
                RunThirdAction();
            }
        }

        /// <summary>
        /// Same rule: all three actions are cleared, then the third action runs. Only RateApp wires
        /// a button to it.
        /// </summary>
        private void RunThirdAction()
        {
            RunAfterClearingActions(MessageBoxResult_ThirdAction);
        }
    }
}

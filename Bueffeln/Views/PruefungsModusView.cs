/*
 * Builds the exam-mode screen in code: a background banner, a rounded frame with a start button,
 * an info text that can be expanded, a coloured result line, a three-row score table and two
 * buttons for reviewing the questions and the chapter results. Every value and command comes from
 * bindings on a PruefungsModusViewModel, so this view only lays out controls and never sets their
 * values. The constructor runs SetContent, which sets up the header and the binding context, picks
 * the background, fills the 12-row MainGrid and wraps it in a ScrollView. Subclasses can fill row
 * 2 through SetExtensionContent or SetPruefungsauswahlContent. OnSizeChanged later resizes row 0
 * to match the banner.
 */
using System;

using Xamarin.Forms;
using Xamarin.Essentials;

using Bueffeln.Controls;
using Bueffeln.ViewModel;
using Bueffeln.Logic;

namespace Bueffeln.Views
{
    /// <summary>
    /// A screen for a topic group can derive from this view and override the virtual steps. It can
    /// replace the view model, the header, the extension row or the whole layout.
    /// </summary>
    public class PruefungsModusView : ViewBase
    {
        /// <summary>
        /// Outer layout, created in SetContent. OnSizeChanged and SetPruefungsauswahlContent both
        /// use it, so it must be built before either one runs.
        /// </summary>
        protected Grid MainGrid;

        protected Grid ergebnisgrid;

        /// <summary>
        /// Set by SetBindingContext and also used as BindingContext, so every binding path below
        /// resolves against it.
        /// </summary>
        protected PruefungsModusViewModel viewModel;

        public PruefungsModusView()
        {
            // Because SetContent is virtual, a subclass override runs here, before the subclass
            // constructor body has run. Any state the override needs must come from field
            // initializers or the base class.
            SetContent();
        }

        protected virtual void SetContent()
        {
            SetHeaderTransparent();
            SetHeaderContent();
            // Each binding below is only a path string, so it resolves against whatever object
            // SetBindingContext assigns. A subclass view model needs the same property names.
            SetBindingContext();

            // In the container app the banner comes from the current theme, looked up by its
            // obj_id. Otherwise a fixed embedded image named in the config is used.
            if(BueffelnHelper.GetService<IConfigurationHandler>().IsContainerApp())
            {
                SetBackgroundImageSource(BueffelnHelper.GetService<IThemaAccess>().LoadThemaBanner1(BueffelnHelper.GetService<IThemaAccess>().GetThema().obj_id));
            } else
            {
                SetBackgroundImageSource(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("LernometerBackground.jpg"));
            }

            // Layout has 12 rows. Row 0 reserves space for the banner; OnSizeChanged later
            // overwrites its Auto height. Row 4 holds no child. Row 11 is a star-sized spacer that
            // takes up the leftover height.
            MainGrid = new Grid()
            {
                Margin = new Thickness(0, 0, 0, 0),
                RowDefinitions =
                {
                    new RowDefinition(){ Height = GridLength.Auto },
                    new RowDefinition(){ Height = 68 }, //Startbutton

                    new RowDefinition(){ Height = GridLength.Auto }, //Pruefungsauswahl

                    new RowDefinition(){ Height = 20 }, //Spacer

                    new RowDefinition(){ Height = GridLength.Auto },
                    new RowDefinition(){ Height = GridLength.Auto }, //Info
                    new RowDefinition(){ Height = GridLength.Auto }, //Mehr
                    new RowDefinition(){ Height = 100 }, //Ergebnis

                    new RowDefinition(){ Height = GridLength.Auto }, //Auswertung

                    new RowDefinition(){ Height = GridLength.Auto}, //Fragen ansehen
                    new RowDefinition(){ Height = GridLength.Auto}, //Kapitelauswertung
                    new RowDefinition(){ Height = GridLength.Star}, //Spacer
                },
                RowSpacing = 0
            };

            var startButton = new RoundedButton()
            {
                Text = "Prüfung starten".Translate(),
                Margin = new Thickness(40, 10),
                PressType = RoundedButton.ButtonPress.Timer
            };

            // The Timer press type is kept only on this button. The exam-type button below uses
            // Reset.
            startButton.SetBinding(RoundedButton.CommandProperty, new Binding(nameof(PruefungsModusViewModel.StartCommand)));

            var InfoText = new Label()
            {
                Margin = new Thickness(25, 0, 25, 10),
                FontSize = Fonts.DefaultFontSize
            };

            // MaxLines and LineBreakMode are bound along with the text, so the view model can show
            // a shortened or a full info text without this view changing.
            InfoText.SetBinding(Label.TextProperty, new Binding("Model.InfoText"));
            InfoText.SetBinding(Label.MaxLinesProperty, new Binding("Model.InfoTextMaxLines"));
            InfoText.SetBinding(Label.LineBreakModeProperty, new Binding("Model.InfoTextLineBreakMode"));

            // Vertical gradient, fully transparent at the top and white from 80% downward. It lies
            // over the bottom of the info text.
            var linearGradientBrush = new LinearGradientBrush()
            {
                EndPoint = new Point(0, 1),
                GradientStops = new GradientStopCollection
                                    {
                                         new GradientStop { Color = BueffelnHelper.GetStyle().Transparent, Offset = 0.0f },
                                         new GradientStop { Color = BueffelnHelper.GetStyle().White, Offset = 0.8f },
                                    }
            };

            // Shares row 5 with InfoText and sits at its bottom edge (End, 50 high), so shortened
            // text fades out. It shows only while Model.InfoTextMehrVisible is true, like the
            // "more" link.
            var boxview = new BoxView
            {
                Background = linearGradientBrush,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };

            boxview.SetBinding(IsVisibleProperty, new Binding("Model.InfoTextMehrVisible"));

            var MehrText = new Label()
            {
                Margin = new Thickness(25, 0, 25, 10),
                FontSize = Fonts.DefaultFontSize,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = BueffelnHelper.GetService<IStyleHandler>().Style.GreenButtonColor,
                Text = "Pruefungsmodus_Mehr".Translate()
            };

            MehrText.SetBinding(IsVisibleProperty, new Binding("Model.InfoTextMehrVisible"));

            var MehrTextTapGestureRecognizer = new TapGestureRecognizer();
            // The command path has no "Model." prefix, so it resolves on the view model itself,
            // like the nameof bindings, not on its Model.
            MehrTextTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("InfoTextMehrCommand"));

            MehrText.GestureRecognizers.Add(MehrTextTapGestureRecognizer);

            var ergebnisText = new Label()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                Margin = new Thickness(0, 15, 0, 15),
                FontSize = Fonts.DefaultFontSize
            };

            // Both the text and the background colour are bound, so the view model decides how the
            // 100-unit result row looks.
            ergebnisText.SetBinding(Label.TextProperty, new Binding("Model.ErgebnisText"));
            ergebnisText.SetBinding(Label.BackgroundColorProperty, new Binding("Model.ErgebnisColor"));

            // Score table with labels in column 0, a star-sized gap in column 1 and right-aligned
            // numbers in column 2. Rows 0, 2 and 4 hold the three entries. Rows 1 and 3 are one
            // unit high, the rows meant for the separator lines.
            var ergebnisgrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection()
                             {
                                 new ColumnDefinition() { Width = GridLength.Auto },
                                 new ColumnDefinition() { Width = GridLength.Star },
                                 new ColumnDefinition() { Width = GridLength.Auto }
                             },
                RowDefinitions =
                {
                    new RowDefinition(){ Height = GridLength.Auto },
                    new RowDefinition(){ Height = 1 },
                    new RowDefinition(){ Height = GridLength.Auto },
                    new RowDefinition(){ Height = 1 },
                    new RowDefinition(){ Height = GridLength.Auto },
                },
                Margin = new Thickness(25, 15)
            };

            var labelAuswertungFragen = new Label
            {
                Text = "Pruefungsmodus_AnzahlFragen".Translate(),
                FontSize = Fonts.DefaultFontSize
            };

            var labelBestandenBei = new Label
            {
                Text = "Pruefungsmodus_BestandenBei".Translate(),
                FontSize = Fonts.DefaultFontSize
            };

            var labelHaeufigste = new Label
            {
                Text = "Pruefungsmodus_RichtigBeantwortet".Translate(),
                FontSize = Fonts.DefaultFontSize
            };

            var labelAuswertungFragenZahl = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = Fonts.DefaultFontSize
            };

            // Each number binds into Model.PruefungAuswertung. If that object is null, the three
            // number labels stay empty.
            labelAuswertungFragenZahl.SetBinding(Label.TextProperty, new Binding("Model.PruefungAuswertung.AnzahlFragen"));

            var labelBestandenBeiZahl = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = Fonts.DefaultFontSize
            };

            labelBestandenBeiZahl.SetBinding(Label.TextProperty, new Binding("Model.PruefungAuswertung.BestandenBei"));

            var labelRichtigBeantwortetZahl = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = Fonts.DefaultFontSize
            };

            labelRichtigBeantwortetZahl.SetBinding(Label.TextProperty, new Binding("Model.PruefungAuswertung.AnzahlFragenRichtig"));

            var auswertungTrenner = new SeparatorLine(true, true)
            {
                Margin = new Thickness(15, 0)
            };

            var auswertungTrenner2 = new SeparatorLine(true, true)
            {
                Margin = new Thickness(15, 0)
            };

            var checkTestfagenButton = new RoundedButton()
            {
                Text = "FragenAnsehen".Translate(),
                Margin = new Thickness(40, 10)
            };

            // Both review buttons share Model.ErgebnisButtonEnabled, so they are enabled or
            // disabled together.
            checkTestfagenButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("Model.ErgebnisButtonEnabled"));
            checkTestfagenButton.SetBinding(RoundedButton.CommandProperty, new Binding(nameof(PruefungsModusViewModel.CheckQuestionsCommand)));

            var checkTestfagenButton2 = new RoundedButton()
            {
                Text = "Kapitelauswertung".Translate(),
                Margin = new Thickness(40, 10)
            };

            checkTestfagenButton2.SetBinding(VisualElement.IsEnabledProperty, new Binding("Model.ErgebnisButtonEnabled"));
            checkTestfagenButton2.SetBinding(RoundedButton.CommandProperty, new Binding(nameof(PruefungsModusViewModel.CheckCheptorsCommand)));

            // The negative top margin of 10 pulls the frame 10 units up into the banner row,
            // matching its corner radius of 10. For example, with a banner 220 high the frame
            // starts at 210.
            var mainFrame = new Frame()
            {
                Margin = new Thickness(0, -10, 0, 0),
                CornerRadius = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Color.Transparent,
                HasShadow = false
            };

            // The frame is added first, so it draws behind the controls added after it. It starts
            // at row 1 and spans 9 rows, rows 1 through 9.
            MainGrid.Children.Add(mainFrame, 0, 1);
            Grid.SetRowSpan(mainFrame, 9);

            MainGrid.Children.Add(startButton, 0, 1);

            // Xamarin's Children.Add(view, left, top) takes the column first and the row second,
            // so this places the text in row 5.
            MainGrid.Children.Add(InfoText, 0, 5);
            MainGrid.Children.Add(boxview, 0, 5);

            MainGrid.Children.Add(MehrText, 0, 6);

            MainGrid.Children.Add(ergebnisText, 0, 7);

            MainGrid.Children.Add(ergebnisgrid, 0, 8);

            ergebnisgrid.Children.Add(labelAuswertungFragen, 0, 0);
            ergebnisgrid.AddChild(auswertungTrenner, 1, 0, 1, 2);
            ergebnisgrid.Children.Add(labelBestandenBei, 0, 2);
            ergebnisgrid.AddChild(auswertungTrenner2, 3, 0, 1, 2);
            ergebnisgrid.Children.Add(labelHaeufigste, 0, 4);

            ergebnisgrid.Children.Add(labelAuswertungFragenZahl, 2, 0);
            ergebnisgrid.Children.Add(labelBestandenBeiZahl, 2, 2);
            ergebnisgrid.Children.Add(labelRichtigBeantwortetZahl, 2, 4);

            MainGrid.Children.Add(checkTestfagenButton, 0, 9);
            MainGrid.Children.Add(checkTestfagenButton2, 0, 10);

            // Row 2 holds what a topic group's extension adds (exam area, exam type, topic label).
            var extensionGrid = new Grid();
            MainGrid.Children.Add(extensionGrid, 0, 2);
            SetExtensionContent(extensionGrid);

            // A ScrollView wraps the grid, so the content can scroll when it is taller than the
            // screen.
            Content = new ScrollView
            {
                Content = MainGrid
            };
        }

        /// <summary>
        /// Builds the exam-type block and puts it into MainGrid row 2, the same cell as the
        /// extension grid. It is not called in this class, and it needs SetContent to have created
        /// MainGrid first.
        /// </summary>
        public virtual void SetPruefungsauswahlContent()
        {
            // The third row takes its height from Model.KapittelauswahlBeschreibungHeight, so the
            // view model can size or hide the description row below.
            var testFragenDescriptionHeight = new RowDefinition();
            testFragenDescriptionHeight.SetBinding(RowDefinition.HeightProperty, new Binding("Model.KapittelauswahlBeschreibungHeight"));

            var smGrid = new Grid
            {
                Margin = new Thickness(25, 0, 25, 0),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition() { Height = GridLength.Auto },
                    new RowDefinition() { Height = GridLength.Auto },
                    testFragenDescriptionHeight,
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition() { Width = GridLength.Auto },
                    new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                }
            };

            var pruefungstypLabelFirst = new Label
            {
                FontSize = Fonts.DefaultFontSize,
                Text = "Prüfungstyp:".Translate()
            };

            smGrid.Children.Add(pruefungstypLabelFirst, 0, 0);

            var pruefungstypTitleFirst = new Label
            {
                FontSize = Fonts.DefaultFontSize,
                TextColor = BueffelnHelper.GetStyle().RoundedButtonBackgroundColor
            };

            // Shows the selected exam type to the right of the fixed "Prüfungstyp:" label in row
            // 0.
            pruefungstypTitleFirst.SetBinding(Label.TextProperty, new Binding("Model.PruefungsauswahlSelectedItem"));

            smGrid.Children.Add(pruefungstypTitleFirst, 1, 0);

            var pruefungsauswahlButton = new RoundedButton()
            {
                PressType = RoundedButton.ButtonPress.Reset,
                Margin = new Thickness(15, 5, 15, 0),
                Text = "Prüfungsauswahl".Translate()
            };

            // Enabled state, background colour and text colour are all bound, so the view model
            // controls how the button looks when selection is allowed or not.
            pruefungsauswahlButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("Model.PruefungsauswahlButtonEnabled"));
            pruefungsauswahlButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Model.PruefungsauswahlButtonColor"));
            pruefungsauswahlButton.SetBinding(RoundedButton.TextColorDefaultProperty, new Binding("Model.PruefungsauswahlButtonTextColor"));
            pruefungsauswahlButton.SetBinding(RoundedButton.CommandProperty, new Binding(nameof(PruefungsModusViewModel.PruefungsauswahlButtonCommand)));

            smGrid.AddChild(pruefungsauswahlButton, 1, 0, 1, 2);

            var testFragenInfoText = new Label()
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Fonts.DefaultFontSize
            };

            // The hint goes in as a single span built with the label's own font size. It is set as
            // FormattedText, so it does not go through Translate like the other texts.
            testFragenInfoText.FormattedText = new FormattedString()
            {
                Spans = { BueffelnHelper.CreateSpan(testFragenInfoText.FontSize, "(Die Themengebiete können in den Optionen bei \"Kapitelauswahl\" bestimmt werden.)", false) }
            };

            smGrid.AddChild(testFragenInfoText, 2, 0, 1, 2);

            MainGrid.Children.Add(smGrid, 0, 2);
        }

        protected virtual void SetHeaderContent()
        {
            // The base header is only a transparent header, the same call SetContent already makes
            // just before.
            SetHeaderTransparent();
        }

        /// <summary>
        /// The base view adds nothing to the extension row.
        /// </summary>
        public virtual void SetExtensionContent(Grid layout)
        {
        }

        /// <summary>
        /// Subclasses can override this to use another view model. It only needs to provide the
        /// same property and command names that the bindings use.
        /// </summary>
        protected virtual void SetBindingContext()
        {
            viewModel = new PruefungsModusViewModel();
            BindingContext = viewModel;
        }

        protected override void OnSizeChanged(object sender, EventArgs e)
        {
            // The resize is posted to the main thread, so the layout change happens there rather
            // than in the middle of the size-changed callback.
            Device.BeginInvokeOnMainThread(() =>
            {
                // If there is no BackgroundImageView, the height falls back to 0, so row 0
                // collapses and the frame starts at the top.
                var backgroundImageHeight = BackgroundImageView?.GetBackgroundImageHeight() ?? 0;
                MainGrid.RowDefinitions[0].Height = backgroundImageHeight;
            });
        }
    }
}

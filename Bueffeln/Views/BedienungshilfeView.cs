/*
 * Builds a scrollable help page of seven collapsible sections, each pairing a header text with
 * explanatory labels and screenshots. The constructor creates each TextAccordionItem, gives it a
 * content view made by GetContent, and records it both in the items list and in the vertical stack
 * that is shown. GetContent wraps a fresh inner StackLayout in a framed Grid and hands that layout
 * to one of the SetContent methods, which fill it with labels, images, tappable link text or, for
 * the statistics section, a colour legend. Every section uses ExpandChanged as its callback, which
 * walks the items list to collapse the other sections once one is expanded.
 */
using Bueffeln.Controls;
using Bueffeln.ViewModel;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.Views
{
    /// <summary>
    /// The page sets its own Content in the constructor. Every section and every image is built
    /// there, so all embedded images are loaded when the page is created, not when a section is
    /// first opened.
    /// </summary>
    public class BedienungshilfeView : ViewBase
    {
        /// <summary>
        /// Holds every accordion item in display order so that ExpandChanged can reach the siblings
        /// of the item that was opened. The constructor must add each item here as well as to the
        /// visible stack, or ExpandChanged would never collapse that item.
        /// </summary>
        List<TextAccordionItem> items = new List<TextAccordionItem>();

        public BedienungshilfeView()
        {
            // The view model is assigned before any child is created. No control built in this
            // class sets a binding, so the content shown does not depend on it.
            BindingContext = new BedienungshilfeViewModel();
            // The accordion sits inside a ScrollView because an expanded section, with several
            // 300-wide screenshots, can be taller than the screen.
            var scrollView = new ScrollView();
            // Spacing 0 lets the section headers and their framed content follow each other with
            // no gap between items.
            var stacklayout = new StackLayout()
            {
                Spacing = 0
            };
            // Each section follows the same steps. It creates the item with a header, the shared
            // ExpandChanged callback and a content view that GetContent builds from one SetContent
            // method. It then adds the item to items and to the stack. The order of these blocks
            // is the order in which the sections appear on screen.
            var item = new TextAccordionItem()
            {
                HeaderText = "Gebiete freischalten",
                ExpandChangedAction = ExpandChanged,
                Content = GetContent(SetContentGebieteFreischalten),
            };
            // Added to items before the stack so the list and the visible order stay aligned;
            // ExpandChanged relies only on membership, not on position.
            items.Add(item);
            stacklayout.Children.Add(item);

            // The item variable is reused for each section. It only needs to point at the current
            // item until that item has been stored in both collections.
            item = new TextAccordionItem()
            {
                HeaderText = "Meine Gebiete",
                ExpandChangedAction = ExpandChanged,
                Content = GetContent(SetContentMeineGebiete),
            };
            items.Add(item);
            stacklayout.Children.Add(item);

            item = new TextAccordionItem()
            {
                HeaderText = "Lern-O-Meter und Lernalgorithmus",
                ExpandChangedAction = ExpandChanged,
                Content = GetContent(SetContentLernOMeterUndLernalgorithmus),
            };
            items.Add(item);
            stacklayout.Children.Add(item);

            item = new TextAccordionItem()
            {
                HeaderText = "Statistik",
                ExpandChangedAction = ExpandChanged,
                Content = GetContent(SetContentStatistik),
            };
            items.Add(item);
            stacklayout.Children.Add(item);

            item = new TextAccordionItem()
            {
                HeaderText = "Fragensuche",
                ExpandChangedAction = ExpandChanged,
                Content = GetContent(SetContentFragensuche),
            };
            items.Add(item);
            stacklayout.Children.Add(item);

            item = new TextAccordionItem()
            {
                HeaderText = "Lernstand synchronisieren",
                ExpandChangedAction = ExpandChanged,
                Content = GetContent(SetContentLernstandsynchronisieren),
            };
            items.Add(item);
            stacklayout.Children.Add(item);

            item = new TextAccordionItem()
            {
                HeaderText = "Schulmodus",
                ExpandChangedAction = ExpandChanged,
                Content = GetContent(SetContentSchulmodus),
            };
            items.Add(item);
            stacklayout.Children.Add(item);

            // The scroll view becomes the page content only after all seven items are in the
            // stack, so the page receives its finished tree in one assignment.
            scrollView.Content = stacklayout;
            Content = scrollView;
        }

        /// <summary>
        /// Returns a framed container for one section. It is a single-cell Grid in which the two
        /// border images and the content stack overlap, because none of the three children is given
        /// a row or column. The caller's action fills the stack after it is already in the grid, so
        /// each fill method only has to add children to the layout it receives.
        /// </summary>
        View GetContent(Action<StackLayout> setContentAction)
        {
            var grid = new Grid();
            // FillAndExpand makes the frame span the full width of the accordion, so the stretched
            // border images reach both edges.
            grid.HorizontalOptions = LayoutOptions.FillAndExpand;
            // This is the top border. VerticalOptions.Start with HeightRequest 16 places it along
            // the upper edge, and Aspect.Fill stretches the image to the full width whatever its
            // proportions.
            grid.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                HeightRequest = 16,
                Aspect = Aspect.Fill,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Rahmen.bottom_mid_def.png").ToImageSource(),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });
            // Rotation 180 flips the top image so it closes the content area from below. The image
            // is loaded again rather than shared, so each BueffelnImage gets its own ImageSource.
            grid.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                HeightRequest = 16,
                Aspect = Aspect.Fill,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Rahmen.bottom_mid_def.png").ToImageSource(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Rotation = 180,
            });
            // Margin 20 on all sides insets the section text from the edges of the cell. The
            // border strips are aligned to the top and bottom of that same cell, so they frame
            // whatever height the text needs.
            var stackLayout = new StackLayout()
            {
                Margin = new Thickness(20, 20),
            };
            // Added after the two images, so the text is drawn above them wherever they overlap.
            grid.Children.Add(stackLayout);
            // The section method runs synchronously here, so everything it adds to stackLayout is
            // already part of the grid when it is returned.
            setContentAction.Invoke(stackLayout);
            return grid;
        }

        /// <summary>
        /// Builds the section on unlocking areas: an introductory label, a screenshot, a one-line
        /// sentence with a tappable link, and a closing image.
        /// </summary>
        void SetContentGebieteFreischalten(StackLayout layout)
        {
            layout.Children.Add(new Label()
            {
                Text = "Neue Gebiete können im Menü unter \"Entdecken\" getestet und freigeschaltet werden,",
                FontSize = Fonts.DefaultFontSize,
            });
            // This screenshot is sized by HeightRequest 200, unlike the other section images,
            // which are sized by WidthRequest 300. AspectFit keeps its proportions inside that
            // height.
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                HeightRequest = 200,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.Entdecken.png").ToImageSource(),
            });
            // A horizontal stack places three separate labels side by side. This lets the middle
            // one be styled and tapped on its own while the row reads as one sentence.
            var stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
            };
            // The lead-in text is a plain label; only the label after it reacts to taps.
            stackLayout.Children.Add(new Label()
            {
                Text = "oder im Internet unter",
                FontSize = Fonts.DefaultFontSize,
            });
            // Green, underlined text only marks the label as a link. The tap recognizer below
            // supplies the behaviour.
            var linkLabel = new Label()
            {
                Text = "lernapp.example",
                FontSize = Fonts.DefaultFontSize,
                TextColor = Color.Green,
                TextDecorations = TextDecorations.Underline,
            };
            // Launcher.OpenAsync from Xamarin.Essentials hands the address to the platform, which
            // opens it outside the app.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                Launcher.OpenAsync(new Uri("https://www.lernapp.example/"));
            };
            // The recognizer is attached to the link label alone, so taps on the other two labels
            // in the row do nothing.
            linkLabel.GestureRecognizers.Add(tapGestureRecognizer);
            stackLayout.Children.Add(linkLabel);
            // The full stop is its own label so that it follows the link directly without being
            // part of the tappable area.
            stackLayout.Children.Add(new Label()
            {
                Text = ".",
                FontSize = Fonts.DefaultFontSize,
            });
            layout.Children.Add(stackLayout);
            // The closing image uses the same width-based sizing of 300 as the other sections.
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.obdarex.png").ToImageSource(),
            });
        }

        /// <summary>
        /// Builds the section on owned areas: two explanatory labels around a screenshot of the
        /// bookmark that moves areas between active and inactive.
        /// </summary>
        void SetContentMeineGebiete(StackLayout layout)
        {
            layout.Children.Add(new Label()
            {
                Text = "\"Meine Gebiete\" bietet einen Überblick über alle gekauften oder getesteten Gebiete. Die Gebiete können in aktiv und inaktiv sortiert werden, um einen besseren Überblick zu haben. Tippe dafür auf das Lesezeichen. Der Lernstand bleibt dabei erhalten.",
                FontSize = Fonts.DefaultFontSize,
            });
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.Lesezeichen.png").ToImageSource(),
            });
            // The second label stays below the screenshot and explains why an active area cannot
            // be moved.
            layout.Children.Add(new Label()
            {
                Text = "Beachte bitte, das immer ein Gebiet aktiv sein muss, um die Funktionen unserer App nutzen zu können. Das heißt, dass aktiv ausgewählte Gebiete nicht verschoben werden können.",
                FontSize = Fonts.DefaultFontSize,
            });
        }

        /// <summary>
        /// Builds the learning-meter section: three labels alternating with two screenshots, ending
        /// with the text on the order in which questions are repeated.
        /// </summary>
        void SetContentLernOMeterUndLernalgorithmus(StackLayout layout)
        {
            layout.Children.Add(new Label()
            {
                Text = "Das Lern-O-Meter zeigt den aktuellen Wissensstand über das gesamte Gebiet an.",
                FontSize = Fonts.DefaultFontSize,
            });
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.Lern-O-Meter_2.png").ToImageSource(),
            });
            layout.Children.Add(new Label()
            {
                Text = "Die Mini-Lern-O-Meter neben den Kapiteltiteln leiten gleichzeitig zur ausführlichen Statistik dieser Kapitel weiter.",
                FontSize = Fonts.DefaultFontSize,
            });
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.Mini-Lern-O-Meter.png").ToImageSource(),
            });
            layout.Children.Add(new Label()
            {
                Text = "Der Lern-Algorithmus passt sich dem Lernfortschritt an und wiederholt vorrangig die Fragen, die zuletzt falsch beantwwortet wurden. Danach die, die zur Wiederholung anstehen und dann jene, \tdie noch nicht gelernt wurden. Die 100% erreicht man, wenn zuletzt alle Fragen drei mal hintereinander richtig beantwortet wurden.",
                FontSize = Fonts.DefaultFontSize,
            });
        }

        /// <summary>
        /// Builds the statistics section. Labels and four screenshots cover the chronicle, the pie
        /// chart and the detailed question statistics. A colour legend in grid3 follows and
        /// explains what each answer-state colour means.
        /// </summary>
        void SetContentStatistik(StackLayout layout)
        {
            layout.Children.Add(new Label()
            {
                Text = "Unter dem Menüpunkt \"Statistik\" findet sich die Lern-Chronik und Lernstatistik. Die Lern-Chronik (Säulendiagramm) zeigt, an welchen Tagen wie viel gelernt wurde.",
                FontSize = Fonts.DefaultFontSize,
            });
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.Statistik3.png").ToImageSource(),
            });
            layout.Children.Add(new Label()
            {
                Text = "Die Lernstatistik (Tortendiagramm) gibt einen Überblick darüber, wie viele Prozent der Fragen bereits teilweise oder komplett gelernt wurden.",
                FontSize = Fonts.DefaultFontSize,
            });
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.Statistik_rund.png").ToImageSource(),
            });
            layout.Children.Add(new Label()
            {
                Text = "Die ausführliche Fragenstatistik führt jede Frage auf, ihren Lernstand und bei Auswahl den Antwortverlauf.",
                FontSize = Fonts.DefaultFontSize,
            });
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.AFS.png").ToImageSource(),
            });
            // Two screenshots follow each other here with no label between them, showing the
            // detailed list and then its pop-up.
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.afs_pop-up.png").ToImageSource(),
            });

            // The legend grid has four Auto rows, one per colour, and three Auto columns: swatch,
            // bold colour name and explanation. Auto sizing gives each row the height of its
            // tallest entry and each column the width of its widest one. RowSpacing 10 separates
            // the entries.
            var grid3 = new Grid()
            {
                RowSpacing = 10,
                RowDefinitions =
                {
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)},
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = new GridLength(1, GridUnitType.Auto)},
                    new ColumnDefinition{Width = new GridLength(1, GridUnitType.Auto)},
                    new ColumnDefinition{Width = new GridLength(1, GridUnitType.Auto)},
                }
            };
            // Grid.Children.Add(view, left, top) takes the column first and then the row. So (0,
            // 0) is the swatch cell of the first row, and (2, 3) is the explanation cell of the
            // last row. The 20×20 wrapper with Start alignment keeps the swatch from stretching to
            // the height of a multi-line explanation.
            grid3.Children.Add(new Grid()
            {
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Children =
                    {
                        new Frame()
                        {
                            // A square Frame with no corner radius and no shadow draws the colour
                            // patch. For grey, border and background use the same style colour, so
                            // it shows as a plain grey square.
                            HeightRequest = 20,
                            WidthRequest = 20,
                            CornerRadius = 0,
                            BorderColor = BueffelnHelper.GetStyle().Gray,
                            BackgroundColor = BueffelnHelper.GetStyle().Gray,
                            HasShadow = false,
                        }
                    }
            }, 0, 0);
            // Column 1 holds the bold colour name, and its Auto width is set by the widest of the
            // four names.
            grid3.Children.Add(new Label()
            {
                Text = "Grau: ",
                FontSize = Fonts.DefaultFontSize,
                FontAttributes = FontAttributes.Bold,
            }, 1, 0);
            grid3.Children.Add(new Label()
            {
                Text = "Das bedeuet noch nicht gelernt. Diese Frage wurde noch nie beantwortet.",
                FontSize = Fonts.DefaultFontSize,
            }, 2, 0);

            // From here on, each swatch keeps the grey border but takes its fill from the style
            // entry for one answer state. The legend therefore follows whatever colours the style
            // defines.
            grid3.Children.Add(new Grid()
            {
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Children =
                    {
                        new Frame()
                        {
                            HeightRequest = 20,
                            WidthRequest = 20,
                            CornerRadius = 0,
                            BorderColor = BueffelnHelper.GetStyle().Gray,
                            BackgroundColor = BueffelnHelper.GetStyle().Frage_FalschBeantwortet,
                            HasShadow = false,
                        }
                    }
            }, 0, 1);
            grid3.Children.Add(new Label()
            {
                Text = "Rot: ",
                FontSize = Fonts.DefaultFontSize,
                FontAttributes = FontAttributes.Bold,
            }, 1, 1);
            // The explanation is a FormattedString of three spans so that only the middle word can
            // be bold. Each span sets its own black foreground colour.
            grid3.Children.Add(new Label()
            {
                FormattedText = new FormattedString()
                {
                    Spans =
                    {
                        new Span(){
                            Text = "Das bedeutet falsch beantwortet. In den letzten drei Versuchen wurde dieses Frage",
                            ForegroundColor = Color.Black,
                        },
                        new Span(){
                            Text = " nie",
                            ForegroundColor = Color.Black,
                            FontAttributes = FontAttributes.Bold,
                        },
                        new Span(){
                            Text = " richtig beantwortet.",
                            ForegroundColor = Color.Black,
                        }
                    }
                },
                FontSize = Fonts.DefaultFontSize,
            }, 2, 1);
            
            // The third row uses the same cell layout, with the swatch at column 0, the name at
            // column 1 and the explanation at column 2, all at row index 2.
            grid3.Children.Add(new Grid()
            {
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Children =
                    {
                        new Frame()
                        {
                            HeightRequest = 20,
                            WidthRequest = 20,
                            CornerRadius = 0,
                            BorderColor = BueffelnHelper.GetStyle().Gray,
                            BackgroundColor = BueffelnHelper.GetStyle().Frage_TeilweiseRichtigBeantwortet,
                            HasShadow = false,
                        }
                    }
            }, 0, 2);
            grid3.Children.Add(new Label()
            {
                Text = "Gelb: ",
                FontSize = Fonts.DefaultFontSize,
                FontAttributes = FontAttributes.Bold,
            }, 1, 2);
            // The bold middle span stresses the count of correct answers that sets this state
            // apart from the red and green rows.
            grid3.Children.Add(new Label()
            {
                FormattedText = new FormattedString()
                {
                    Spans =
                    {
                        new Span(){
                            Text = "Das bedeutet teilweise gelernt. In den letzten drei Versuchen wurde diese Frage ",
                            ForegroundColor = Color.Black,
                        },
                        new Span(){
                            Text = "mindestens ein Mal",
                            ForegroundColor = Color.Black,
                            FontAttributes = FontAttributes.Bold,
                        },
                        new Span(){
                            Text = " richtig beantwortet.",
                            ForegroundColor = Color.Black,
                        }
                    }
                },
                FontSize = Fonts.DefaultFontSize,
            }, 2, 2);

            // The fourth row uses row index 3, the last of the four row definitions declared
            // above.
            grid3.Children.Add(new Grid()
            {
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Children =
                    {
                        new Frame()
                        {
                            HeightRequest = 20,
                            WidthRequest = 20,
                            CornerRadius = 0,
                            BorderColor = BueffelnHelper.GetStyle().Gray,
                            BackgroundColor = BueffelnHelper.GetStyle().Frage_RichtigBeantwortet,
                            HasShadow = false,
                        }
                    }
            }, 0, 3);
            grid3.Children.Add(new Label()
            {
                Text = "Grün: ",
                FontSize = Fonts.DefaultFontSize,
                FontAttributes = FontAttributes.Bold,
            }, 1, 3);
            grid3.Children.Add(new Label()
            {
                FormattedText = new FormattedString()
                {
                    Spans =
                    {
                        new Span(){
                            Text = "Das bedeutet gelernt. Diese Frage wurde in den letzten drei Versuchen ",
                            ForegroundColor = Color.Black,
                        },
                        new Span(){
                            Text = "jedes Mal",
                            ForegroundColor = Color.Black,
                            FontAttributes = FontAttributes.Bold,
                        },
                        new Span(){
                            Text = " richtig beantwortet.",
                            ForegroundColor = Color.Black,
                        }
                    }
                },
                FontSize = Fonts.DefaultFontSize,
            }, 2, 3);

            // The finished legend is appended after the last screenshot, so it appears at the
            // bottom of the section.
            layout.Children.Add(grid3);
        }


        /// <summary>
        /// Builds the search section: two labels, each followed by a screenshot, describing search
        /// by number or by text and the three lists the search shows.
        /// </summary>
        void SetContentFragensuche(StackLayout layout)
        {
            layout.Children.Add(new Label()
            {
                Text = "In der Fragensuche können spezifische Fragen gesucht werden, entweder über die Fragennummer oder den Inhalt der Fragen und Antworten.",
                FontSize = Fonts.DefaultFontSize,
            });
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.Fragensuche2.png").ToImageSource(),
            });
            layout.Children.Add(new Label()
            {
                Text = "Die obere Liste in der Fragensuche zeigt die Fragen an, die bei der letzten Abfrage falsch beantwortet wurden. Diese können hier gesammelt gelernt werden. In der mittleren Liste stehen die gemerkten Fragen und in der unteren Liste alle Fragen, die sich durch das letzte Fragenkatalog-Update geändert haben.",
                FontSize = Fonts.DefaultFontSize,
            });
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.Fragensuche_full2.png").ToImageSource(),
            });
        }

        /// <summary>
        /// Builds the synchronisation section. Unlike the first section, the link here is a Span
        /// inside one FormattedString, so the linked text flows within the wrapped paragraph
        /// instead of sitting in a separate row.
        /// </summary>
        void SetContentLernstandsynchronisieren(StackLayout layout)
        {
            // The recognizer is created first because the link span below lists it in its
            // GestureRecognizers initializer. It is attached to that middle span only.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                Launcher.OpenAsync(new Uri("https://www.lernapp.example/"));
            };
            // The string has three spans: a plain lead-in, the underlined green link text and a
            // plain continuation. The first and last set a black foreground, while the link span
            // sets its own text colour.
            var formattetString = new FormattedString()
            {
                Spans =
                {
                    new Span()
                    {
                        Text = "Mit der ObdaRex Lernstand-Synchronisation kann man den Lernfortschritt sichern. Die Synchronisation ist auch sehr praktisch, um auf einem zweiten Gerät (iOS und Android) oder im Internet auf ",
                        ForegroundColor = Color.Black,
                    },
                    new Span()
                    {
                        Text = "lernapp.example",
                        TextDecorations = TextDecorations.Underline,
                        TextColor = Color.Green,
                        GestureRecognizers = { tapGestureRecognizer }
                    },
                    new Span()
                    {
                        Text = " zu lernen. Achtung: die App synchronisiert nur beim Starten automatisch, nicht beim Schließen, wir empfehlen vor dem Schließen der App manuell zu synchronisieren.",
                        ForegroundColor = Color.Black,
                    }
                }
            };
            var linkLabel = new Label()
            {
                FormattedText = formattetString,
                FontSize = Fonts.DefaultFontSize,
            };
            layout.Children.Add(linkLabel);
            // The login screenshot follows the paragraph directly, before the step-by-step
            // instructions.
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.Login.png").ToImageSource(),
            });
            // The sentence on where to synchronise is split across two labels with the profile
            // screenshot between them. These four additions must keep their order for the text to
            // read correctly.
            layout.Children.Add(new Label()
            {
                Text = "Um den Lernstand zu synchronisieren muss unter \"Profil\"",
                FontSize = Fonts.DefaultFontSize,
            });
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.Profil.png").ToImageSource(),
            });
            layout.Children.Add(new Label()
            {
                Text = "der Button \"Synchronisieren\" angetippt werden.",
                FontSize = Fonts.DefaultFontSize,
            });
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.Synch2.png").ToImageSource(),
            });
            // A closing note, placed after the last screenshot, covers areas bought on another
            // device.
            layout.Children.Add(new Label()
            {
                Text = "Wenn ein neu gekauftes Gebiet auf einem zweiten Gerät nicht angezeigt werden sollte, führe eine Lernstandssynchronisation durch. Dann ist das neue Gebiet auch auf dem zweiten Gerät verfügbar.",
                FontSize = Fonts.DefaultFontSize,
            });
        }

        /// <summary>
        /// Builds the school-mode section: one long label followed by a screenshot.
        /// </summary>
        void SetContentSchulmodus(StackLayout layout)
        {
            layout.Children.Add(new Label()
            {
                Text = "Der Schul-Modus bietet die Möglichkeit einen lokalen Lernstand zu erstellen, der nicht mit dem Web und anderen Geräten synchronisiert wird. Hier können die Fragen zum Beispiel während des Unterrichts in der offiziellen Reihenfolge des Katalogs gelernt werden. Die Fragen gelten bereits nach der ersten richtigen Beantwortung als vollständig gelernt. Um zwischen dem regulären und dem Schul-Modus hin und her zu schalten, wählen Sie den gewünschten Modus in den „Themenspezifischen Einstellungen“ aus. In den Jagdscheinen bieten wir die schnellere Methode an, es direkt in der Kapitelübersicht umzuschalten",
                FontSize = Fonts.DefaultFontSize,
            });
            layout.Children.Add(new BueffelnImage()
            {
                Margin = new Thickness(0, 5),
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig(@"Bedienungshilfe.Schul-Modus2.png").ToImageSource(),
            });
        }

        /// <summary>
        /// Sets the header button of every other section to not expanded when one section opens.
        /// Items are compared by reference, so only the exact instance that reported the change is
        /// skipped. Example: with "Meine Gebiete" open, expanding "Statistik" runs the loop, which
        /// sets IsExpanded to false on all six other items, including "Meine Gebiete".
        /// </summary>
        void ExpandChanged(TextAccordionItem textAccordionItem)
        {
            // Only the expanding case is handled. If collapsing the other items calls this method
            // again for them, this check fails for those items and the loop does not run again.
            if (textAccordionItem.IsExpanded)
            {
                foreach (var item in items)
                {
                    if (item != textAccordionItem)
                    {
                        // Items that are already collapsed are set to false again as well, because
                        // the loop does not check their current state.
                        item.HeaderButton.IsExpanded = false;
                    }
                }
            }
        }
    }
}

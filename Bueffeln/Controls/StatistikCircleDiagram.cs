/*
 * Builds a statistics card: a circle diagram bound to "Model.CircleDiagramParts" is drawn over an
 * empty background box, with a title label in the same grid cell, a four-entry legend below it and
 * a button bound to "ShowAusfuehrlicheFragenStatistikCommand" at the bottom. Both bindings resolve
 * against the BindingContext this view inherits. On every size change the diagram becomes a square
 * that fits the background box, and row 0 and the whole grid are resized to match. The legend
 * reads circleDiagram.BackgroundCircleColor, so the diagram has to exist before the legend is
 * created.
 */
using System;
using Bueffeln.Dtos;
using Xamarin.Forms;
namespace Bueffeln.Controls
{
    public class StatistikCircleDiagram : ContentView
    {

        /// <summary>
        /// Drawn in row 0 on top of circleDiagramBox; its width and height are set only in
        /// StatistikView_SizeChanged.
        /// </summary>
        CircleDiagramView circleDiagram;
        Grid circleDiagramLegende;
        /// <summary>
        /// Gives no visuals of its own; it fills row 0 so that its measured Width and Height tell
        /// the size handler how much room the diagram has.
        /// </summary>
        BoxView circleDiagramBox;
        Grid layout;
        public StatistikCircleDiagram()
        {

            // Row 0 is star-sized and stacks the box, diagram and title in one cell; rows 1 and 2
            // auto-size to the legend and button. HeightRequest 650 only applies until the first
            // size change replaces it.
            layout = new Grid()
            {
                HeightRequest = 650,
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                Padding = 5,
                RowDefinitions =
                {
                    new RowDefinition{ Height=GridLength.Star},
                    new RowDefinition{ Height=GridLength.Auto},
                    new RowDefinition{ Height=GridLength.Auto}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width=new GridLength(1, GridUnitType.Star)},
                }
            };


            //Kreis Diagram Hintergrund Feld
            circleDiagramBox = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            //Kreis Diagram
            layout.Children.Add(circleDiagramBox, 0, 0);
            // Must be created before CreateCircleDiagramLegende runs, because the legend copies
            // BackgroundCircleColor into its swatch borders and the not-yet-studied swatch.
            circleDiagram = new CircleDiagramView();
            circleDiagram.BackgroundCircleColor = BueffelnHelper.GetStyle().Frage_NochNichtBeantwortet;
            circleDiagram.SetBinding(CircleDiagramView.DiagramPartsProperty, "Model.CircleDiagramParts");
            circleDiagram.HorizontalOptions = LayoutOptions.Center;
            // Aligned to End so the diagram sits at the bottom of row 0, leaving the top free for
            // the title label, which is aligned to Start.
            circleDiagram.VerticalOptions = LayoutOptions.End;
            layout.Children.Add(circleDiagram, 0, 0);

            var fragenStatistikLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0),
                WidthRequest = 150,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Fonts.DefaultFontSize,
                Text = BueffelnHelper.Translate("FragenStatistik")
            };
            // Added last to cell (0,0), so it draws above the box and the diagram.
            layout.Children.Add(fragenStatistikLabel, 0, 0);

            //Legende des Kreisdiagramms
            circleDiagramLegende = CreateCircleDiagramLegende();
            layout.Children.Add(circleDiagramLegende, 0, 1);

            //weiterbttuon            
            var weiterButton = new RoundedButton()
            {
                Text = "Ausführliche Fragenstatistik",
                Margin = new Thickness(30, 10, 30, 0),

            };
            // The command comes from the inherited binding context, not from this control.
            weiterButton.SetBinding(RoundedButton.CommandProperty, "ShowAusfuehrlicheFragenStatistikCommand");
            layout.Children.Add(weiterButton, 0, 2);


            Content = layout;
            // Resizing depends on this event; until it fires, the diagram has no size request.
            this.SizeChanged += StatistikView_SizeChanged;


        }

        /// <summary>
        /// Layout is a 6x4 grid: the outer rows (6) and columns (5) act as padding inside the
        /// frame, rows 1-4 hold one entry each, column 1 holds the text and the 20-wide column 2
        /// holds the coloured swatch.
        /// </summary>
        private Grid CreateCircleDiagramLegende()
        {

            var circleDiagramLegende = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 120,
                WidthRequest = 180,
                Margin = new Thickness(15, 20, 0, 10),
                RowDefinitions =
                {
                    new RowDefinition{ Height=6},
                    new RowDefinition{ Height=20},
                    new RowDefinition{ Height=20},
                    new RowDefinition{ Height=20},
                    new RowDefinition{ Height=20},
                    new RowDefinition{ Height=6},
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width=5},
                    new ColumnDefinition{ Width =new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition{ Width=20},
                    new ColumnDefinition{ Width=5},
                }
            };


            //Rahmen um die Legende
            var rahmen = new Frame
            {
                CornerRadius = 20,
                HasShadow = false,
                BorderColor = BueffelnHelper.GetStyle().DefaultSeperatorLineColorLight,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // Added before the entries so that the swatches and labels draw on top of the rounded
            // border.
            circleDiagramLegende.AddChild(rahmen, 0, 0, 6, 4);

            //Legende Box Richtig
            var correctBottonBox = new Frame()
            {
                HasShadow = false,
                BorderColor = circleDiagram.BackgroundCircleColor,
                BackgroundColor = BueffelnHelper.GetStyle().Frage_RichtigBeantwortet,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // Children.Add takes column then row: the swatch goes in column 2, row 1, next to its
            // label in column 1.
            circleDiagramLegende.Children.Add(correctBottonBox, 2, 1);

            var correctLabel = new Label()
            {
                Text = BueffelnHelper.Translate("richtig"),
                FontSize = Fonts.SmallFontSize,
                VerticalOptions = LayoutOptions.Center
            };
            circleDiagramLegende.Children.Add(correctLabel, 1, 1);

            //Legende Box Teilweise Richtig
            var partialBox = new Frame()
            {
                HasShadow = false,
                BorderColor = circleDiagram.BackgroundCircleColor,
                BackgroundColor = BueffelnHelper.GetStyle().Frage_TeilweiseRichtigBeantwortet,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            circleDiagramLegende.Children.Add(partialBox, 2, 2);

            var partialLabel = new Label()
            {
                Text = BueffelnHelper.Translate("teilweiseRichtig"),
                FontSize = Fonts.SmallFontSize,
                VerticalOptions = LayoutOptions.Center
            };
            circleDiagramLegende.Children.Add(partialLabel, 1, 2);

            //Legende Box  Wrong
            var wrongBox = new Frame()
            {
                HasShadow = false,
                BorderColor = circleDiagram.BackgroundCircleColor,
                BackgroundColor = BueffelnHelper.GetStyle().Frage_FalschBeantwortet,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            circleDiagramLegende.Children.Add(wrongBox, 2, 3);

            var wrongLabel = new Label()
            {
                Text = BueffelnHelper.Translate("falsch"),
                FontSize = Fonts.SmallFontSize,
                VerticalOptions = LayoutOptions.Center

            };
            circleDiagramLegende.Children.Add(wrongLabel, 1, 3);

            //Legende Box nochnichtGelernt
            var notStudyedBox = new Frame()
            {
                HasShadow = false,
                BorderColor = circleDiagram.BackgroundCircleColor,
                BackgroundColor = circleDiagram.BackgroundCircleColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,

            };
            circleDiagramLegende.Children.Add(notStudyedBox, 2, 4);

            var notStudyedLabel = new Label()
            {
                Text = BueffelnHelper.Translate("nochNichtGelernt"),
                FontSize = Fonts.SmallFontSize,
                VerticalOptions = LayoutOptions.Center
            };
            circleDiagramLegende.Children.Add(notStudyedLabel, 1, 4);



            return circleDiagramLegende;

        }

        /// <summary>
        /// Uses the smaller side of the box minus 40 as the diagram's edge. Example: box 360 wide
        /// and 500 high gives 320, so the diagram is 320x320, row 0 becomes 360 and the grid asks
        /// for 360 + 230 = 590, with 230 reserved for the legend and button rows.
        /// </summary>
        private void StatistikView_SizeChanged(object sender, EventArgs e)
        {
            double value = circleDiagramBox.Width > circleDiagramBox.Height ? circleDiagramBox.Height - 40 : circleDiagramBox.Width - 40;
            // Skips updates while the box is unmeasured or smaller than 40 on a side, which would
            // otherwise give a zero or negative size.
            if (value > 0)
            {
                circleDiagram.WidthRequest = value;
                circleDiagram.HeightRequest = value;
                // Row 0 is pinned to the diagram size plus the 40 margin, so the diagram and the
                // title above it keep that spacing.
                layout.RowDefinitions[0].Height = value + 40;
                layout.HeightRequest = value + 40 + 230;
            }
        }
    }
}

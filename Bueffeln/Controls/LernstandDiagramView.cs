/*
 * Draws progress as one filled arc on a CircleDiagramView, with an optional percent label beside
 * it. Only Percent has a change callback; it runs SetParts, which rewrites the label text and
 * replaces the diagram's part list. TextColor reaches the label through a binding instead.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// The small learning-progress chart: a circle filled to Percent in the "answered right"
    /// colour, with the percentage written next to it when showPercentText is set.
    /// </summary>
    public class LernstandDiagramView : Grid
    {
        public static readonly BindableProperty PercentProperty = BindableProperty.Create(nameof(Percent), typeof(int), typeof(LernstandDiagramView), 0, propertyChanged: PercentProperty_Changed);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(LernstandDiagramView), Color.Default);

        private readonly CircleDiagramView circleDiagram;
        private readonly Label percentLabel;

        public LernstandDiagramView(bool showPercentText)
        {
            ColumnSpacing = 2;
            RowSpacing = 0;
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The label column is Auto, so a hidden label takes no width and the circle gets the
            // rest.
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            circleDiagram = new CircleDiagramView
            {
                BackgroundCircleColor = BueffelnHelper.GetStyle().Frage_NochNichtBeantwortet,
            };
            Children.Add(circleDiagram, 0, 0);

            percentLabel = new Label
            {
                IsVisible = showPercentText,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.TinyFontSize,
                Text = "0%",
            };
            percentLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            Children.Add(percentLabel, 1, 0);

            // Builds the 0% state, since the default Percent fires no change callback.
            SetParts();
        }

        private static void PercentProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((LernstandDiagramView)bindable).SetParts();
        }

        private void SetParts()
        {
            percentLabel.Text = Percent + "%";
            // A fresh collection with a single part from 0 to Percent: Percent 40 fills 40 percent
            // in the right-answered colour, and the label reads "40%".
            circleDiagram.DiagramParts = new ObservableCollection<CircleDiagramPart>
            {
                new CircleDiagramPart { Color = BueffelnHelper.GetStyle().Frage_RichtigBeantwortet, StartPercent = 0, Percent = Percent }
            };
        }

        public int Percent
        {
            get => (int)GetValue(PercentProperty);
            set => SetValue(PercentProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }
    }
}

/*
 * Draws the chart by setting its canvas base's CanvasElements to a fresh list on every change: one
 * filled circle, then one filled arc per part. Draw runs at construction, when DiagramParts is
 * replaced, when that collection raises CollectionChanged and when BackgroundCircleColor is set.
 * The element list is swapped while AllowRedraw is off, and a single redraw is raised afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// Pie chart: a full circle in BackgroundCircleColor with one slice per DiagramParts entry on
    /// top, in the largest square that fits the view, centred.
    /// </summary>
    public class CircleDiagramView : XamarinCanvasView
    {
        public static readonly BindableProperty DiagramPartsProperty = BindableProperty.Create(nameof(DiagramParts), typeof(ObservableCollection<CircleDiagramPart>), typeof(CircleDiagramView), null, propertyChanged: DiagramPartsProperty_Changed);

        private Color backgroundCircleColor = Color.LightGray;

        public CircleDiagramView()
        {
            Draw();
        }

        private static void DiagramPartsProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CircleDiagramView)bindable;

            // The old collection is unhooked so that it no longer redraws this view after being
            // replaced.
            if (oldValue != null)
            {
                ((ObservableCollection<CircleDiagramPart>)oldValue).CollectionChanged -= view.DiagramParts_CollectionChanged;
            }
            if (newValue != null)
            {
                ((ObservableCollection<CircleDiagramPart>)newValue).CollectionChanged += view.DiagramParts_CollectionChanged;
            }

            view.Draw();
        }

        /// <summary>
        /// Only adding, removing or replacing parts redraws the chart. CircleDiagramPart raises no
        /// change events, so a part's fields edited in place show only after another change.
        /// </summary>
        private void DiagramParts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Draw();
        }

        public ObservableCollection<CircleDiagramPart> DiagramParts
        {
            get => (ObservableCollection<CircleDiagramPart>)GetValue(DiagramPartsProperty);
            set => SetValue(DiagramPartsProperty, value);
        }

        public Color BackgroundCircleColor
        {
            get => backgroundCircleColor;
            set { backgroundCircleColor = value; Draw(); }
        }

        private void Draw()
        {
            AllowRedraw = false;

            var canvasElements = new ObservableCollection<CanvasElement>();

            // The square is read at draw time, so it follows the size of the view.
            Func<Rectangle> area = () =>
            {
                // For example, a 300 by 200 view gives size 200 and the square (50, 0, 200, 200).
                double size = Math.Min(Width, Height);
                return new Rectangle((Width - size) / 2, (Height - size) / 2, size, size);
            };

            // The circle goes into the list before every slice.
            canvasElements.Add(new CircleElement(this) { FillColor = backgroundCircleColor, CanvasDrawMode = CanvasDrawMode.Fill, DrawingArea = area });

            if (DiagramParts != null)
            {
                // 1 percent is 3.6 degrees.
                foreach (var part in DiagramParts)
                {
                    // For example, StartPercent 25 and Percent 50 give StartAngle 90 and Angle
                    // 180.
                    canvasElements.Add(new ArcElement(this)
                    {
                        FillColor = part.Color,
                        CanvasDrawMode = CanvasDrawMode.Fill,
                        StartAngle = part.StartPercent * 3.6f,
                        Angle = part.Percent * 3.6f,
                        DrawingArea = area,
                    });
                }
            }

            CanvasElements = canvasElements;

            AllowRedraw = true;
            ThrowRedrawEvent();
        }
    }
}

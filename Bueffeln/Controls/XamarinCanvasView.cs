using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// A drawing surface: it holds the shapes in CanvasElements and tells the platform renderer
    /// through RedrawCalled when they must be drawn again. The renderer draws the elements in list
    /// order, reading each DrawingArea at draw time.
    /// </summary>
    public class XamarinCanvasView : View
    {
        public enum CanvasDrawMode
        {
            Fill,
            DrawBorder,
            DrawAndFill,
            // Callers name the border and the border-and-fill modes after the stroke.
            Stroke = DrawBorder,
            FillAndStroke = DrawAndFill,
        }

        public ObservableCollection<CanvasElement> CanvasElements { get; set; } = new ObservableCollection<CanvasElement>();

        /// <summary>
        /// False while a caller rebuilds the elements, so no half-built set is drawn.
        /// </summary>
        public bool AllowRedraw { get; set; } = true;

        /// <summary>
        /// Set when the view is thrown away; a disposed view raises no redraw any more.
        /// </summary>
        public bool IsDisposed { get; set; }

        public event Action RedrawCalled;

        public void ThrowRedrawEvent()
        {
            if (AllowRedraw && !IsDisposed)
            {
                RedrawCalled?.Invoke();
            }
        }

        /// <summary>
        /// Base of all shapes. The fill colour is bindable; a change of it redraws the canvas the
        /// element was made for. The other values are read at the next redraw.
        /// </summary>
        public abstract class CanvasElement : BindableObject
        {
            public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CanvasElement), Color.Default, propertyChanged: FillColorProperty_Changed);

            private readonly XamarinCanvasView canvas;

            protected CanvasElement(XamarinCanvasView canvas)
            {
                this.canvas = canvas;
            }

            private static void FillColorProperty_Changed(BindableObject bindable, object oldValue, object newValue)
            {
                ((CanvasElement)bindable).canvas?.ThrowRedrawEvent();
            }

            public Color FillColor
            {
                get => (Color)GetValue(FillColorProperty);
                set => SetValue(FillColorProperty, value);
            }

            public Color StrokeColor { get; set; } = Color.Black;

            public float StrokeThickness { get; set; } = 1;

            public CanvasDrawMode CanvasDrawMode { get; set; }

            /// <summary>
            /// Evaluated on every draw, so the area can follow the size of the view.
            /// </summary>
            public Func<Rectangle> DrawingArea { get; set; }

            /// <summary>
            /// Free position number for the caller's own lambdas (row or column of a diagram).
            /// </summary>
            public int Index { get; set; }
        }

        public class RectangleElement : CanvasElement
        {
            public RectangleElement(XamarinCanvasView canvas) : base(canvas)
            {
            }

            public float BorderRadius { get; set; }
        }

        /// <summary>
        /// The radius is half the larger side of the drawing area.
        /// </summary>
        public class CircleElement : CanvasElement
        {
            public CircleElement(XamarinCanvasView canvas) : base(canvas)
            {
            }
        }

        /// <summary>
        /// Angles in degrees, clockwise, 0 at 12 o'clock.
        /// </summary>
        public class ArcElement : CanvasElement
        {
            public ArcElement(XamarinCanvasView canvas) : base(canvas)
            {
            }

            public float StartAngle { get; set; }

            public float Angle { get; set; }
        }

        /// <summary>
        /// Runs from the top-left to the bottom-right corner of the drawing area.
        /// </summary>
        public class LineElement : CanvasElement
        {
            public LineElement(XamarinCanvasView canvas) : base(canvas)
            {
            }
        }

        /// <summary>
        /// Drawn in StrokeColor on the top edge of the drawing area, anchored by TextAlignment.
        /// </summary>
        public class TextElement : CanvasElement
        {
            public TextElement(XamarinCanvasView canvas) : base(canvas)
            {
            }

            public string Text { get; set; }

            public Func<double> FontSize { get; set; }

            public TextAlignment TextAlignment { get; set; }
        }
    }
}

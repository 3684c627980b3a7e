/*
 * Draws the shapes of a shared XamarinCanvasView onto a native Android view. On each draw it walks
 * the view's CanvasElements in order and asks each for its current drawing area. It then paints a
 * line, arc, circle, text or rounded rectangle according to the element type and its draw mode.
 * Positions and sizes are multiplied by the screen density to get pixels. XamarinCanvasView must
 * be set before the first draw, and later elements paint over earlier ones.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

using Xamarin.Forms.Platform.Android;

namespace Bueffeln.Droid
{
    using Controls;
    using static Bueffeln.Controls.XamarinCanvasView;

    public class XamarinCanvas : View
    {
        /// <summary>
        /// The shared view whose element list is read on every draw; the renderer sets it right
        /// after construction.
        /// </summary>
        public XamarinCanvasView XamarinCanvasView { get; set; }

        /// <summary>
        /// Pixels per unit, fixed at construction; every coordinate and size passes through Resize
        /// with this value.
        /// </summary>
        private readonly float density;

        public XamarinCanvas(float density, Context context) : base(context)
        {
           this.density = density;
        }

        public XamarinCanvas(float density, Context context, IAttributeSet attributes) : base(context, attributes)
        {
           this.density = density;
        }

        public XamarinCanvas(float density, Context context, IAttributeSet attributes, int defStyle) :
            base(context, attributes, defStyle)
        {
            this.density = density;
        }

        /// <summary>
        /// Base drawing runs first, so the shapes are painted on top of it.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            HandleShapeDraw(canvas);
        }

        protected virtual void HandleShapeDraw(Canvas canvas)
        {
            foreach (CanvasElement canvasElement in XamarinCanvasView.CanvasElements)
            {
                // DrawingArea is a function, so the area is computed anew on each draw.
                var drawingArea = (Xamarin.Forms.Rectangle)canvasElement.DrawingArea.Invoke();

                if (canvasElement is LineElement)
                {
                    var element = (LineElement)canvasElement;

                    var paint = new Paint(PaintFlags.AntiAlias);
                    paint.SetStyle(Paint.Style.Stroke);
                    paint.StrokeWidth = Resize(element.StrokeThickness);
                    paint.StrokeCap = Paint.Cap.Butt;
                    paint.Color = element.StrokeColor.ToAndroid();
                    // The area is read as a start point plus an offset, so the line runs from (X,
                    // Y) to (X + Width, Y + Height). Example: X 10, Y 20, Width 30 and Height 0 at
                    // density 2 give a horizontal line from (20, 40) to (80, 40).
                    canvas.DrawLine(Resize(drawingArea.X), Resize(drawingArea.Y), Resize(drawingArea.Width + drawingArea.X),
                        Resize(drawingArea.Height + drawingArea.Y), paint);
                }
                else if (canvasElement is ArcElement)
                {
                    var element = (ArcElement)canvasElement;
                    RectF rect;
                    Paint paint;
                    switch (element.CanvasDrawMode)
                    {
                        case CanvasDrawMode.DrawBorder:
                            var thickness = Resize(element.StrokeThickness);
                            // Insets by half the stroke so the stroke stays inside the area. Right
                            // and bottom add X and Y to the width and height, as in the fill
                            // case.
                            rect = new RectF(thickness / 2f + Resize(drawingArea.X), thickness / 2f + Resize(drawingArea.Y),
                                Resize(drawingArea.Width + drawingArea.X) - thickness / 2f, Resize(drawingArea.Height + drawingArea.Y) - thickness / 2f);
                            paint = new Paint(PaintFlags.AntiAlias);
                            paint.SetStyle(Paint.Style.Stroke);
                            paint.StrokeWidth = thickness;
                            paint.StrokeCap = Paint.Cap.Butt;
                            paint.Color = element.StrokeColor.ToAndroid();
                            var path = new Path();
                            // Android measures angles clockwise from three o'clock, so subtracting
                            // 90 makes a StartAngle of 0 mean twelve o'clock; StartAngle 0 with
                            // Angle 90 sweeps from the top to the right. Forcing a move starts the
                            // path at the arc's first point instead of joining it to the path
                            // origin.
                            path.ArcTo(rect, element.StartAngle - 90, element.Angle, true);
                            canvas.DrawPath(path, paint);
                            break;
                        case CanvasDrawMode.Fill:
                            rect = new RectF(Resize(drawingArea.X), Resize(drawingArea.Y), Resize(drawingArea.Width + drawingArea.X),
                                Resize(drawingArea.Height + drawingArea.Y));
                            paint = new Paint();
                            paint.SetStyle(Paint.Style.Fill);
                            paint.Color = element.FillColor.ToAndroid();
                            // Using the center closes the sweep into a filled pie slice, with the
                            // same angle offset as the border case.
                            canvas.DrawArc(rect, element.StartAngle - 90, element.Angle, true, paint);
                            break;
                    }
                }
                else if (canvasElement is CircleElement)
                {
                    var element = (CircleElement)canvasElement;
                    // The radius is half the larger side, so in a non-square area the circle
                    // reaches past the shorter side. Example: width 40, height 30 and density 2
                    // give 20 units, which is 40 pixels.
                    float radius = (float)Resize(((drawingArea.Width >
                                                       drawingArea.Height
                        ? drawingArea.Width
                        : drawingArea.Height) /
                                                      2));
                    var paint = new Paint();

                    switch (element.CanvasDrawMode)
                    {
                        case CanvasDrawMode.DrawBorder:
                            // Android centers a stroke on the circle's edge, so shrinking the
                            // radius moves the ring inward.
                            radius -= element.StrokeThickness;
                            paint.Flags = PaintFlags.AntiAlias;
                            paint.SetStyle(Paint.Style.Stroke);
                            paint.StrokeWidth = Resize(element.StrokeThickness);
                            paint.StrokeCap = Paint.Cap.Butt;
                            paint.Color = element.StrokeColor.ToAndroid();
                            canvas.DrawCircle(Resize(drawingArea.Width / 2 + drawingArea.X),
                                Resize(drawingArea.Height / 2 + drawingArea.Y), radius, paint);
                            break;
                        case CanvasDrawMode.Fill:
                            paint.SetStyle(Paint.Style.FillAndStroke);
                            paint.Color = element.FillColor.ToAndroid();
                            canvas.DrawCircle(Resize(drawingArea.Width / 2 + drawingArea.X),
                                Resize(drawingArea.Height / 2 + drawingArea.Y), radius, paint);
                            break;
                        case CanvasDrawMode.DrawAndFill:
                            // The fill and the ring share this reduced radius, and the fill is
                            // drawn first so the ring lies on top of it.
                            radius -= element.StrokeThickness;
                            paint.SetStyle(Paint.Style.FillAndStroke);
                            paint.Color = element.FillColor.ToAndroid();
                            canvas.DrawCircle(Resize(drawingArea.Width / 2 + drawingArea.X),
                                Resize(drawingArea.Height / 2 + drawingArea.Y), radius, paint);
                            // The same Paint object is reused, so the ring's style, width and
                            // color replace those set for the fill.
                            paint.Flags = PaintFlags.AntiAlias;
                            paint.SetStyle(Paint.Style.Stroke);
                            paint.StrokeWidth = Resize(element.StrokeThickness);
                            paint.StrokeCap = Paint.Cap.Butt;
                            paint.Color = element.StrokeColor.ToAndroid();
                            canvas.DrawCircle(Resize(drawingArea.Width / 2 + drawingArea.X),
                                Resize(drawingArea.Height / 2 + drawingArea.Y), radius, paint);
                            break;
                    }
                }
                else if (canvasElement is TextElement)
                {
                    var element = (TextElement)canvasElement;
                    float x = 0;
                    // Chooses the x anchor from the alignment, and ConvertToAndroidTextAlignment
                    // gives the paint the matching anchor. Example: X 20, Width 100 and Center
                    // give x 70 before scaling, and the text is centered there.
                    switch (element.TextAlignment)
                    {
                        case Xamarin.Forms.TextAlignment.Start:
                            x = (float)drawingArea.X;
                            break;
                        case Xamarin.Forms.TextAlignment.Center:
                            x = (float)((drawingArea.Width / 2) + drawingArea.X);
                            break;
                        case Xamarin.Forms.TextAlignment.End:
                            x = (float)(drawingArea.Width + drawingArea.X);
                            break;
                        default:
                            x = (float)(drawingArea.X);
                            break;
                    }

                    var text = element.Text;
                    // Text is colored with StrokeColor, and FontSize is a function evaluated on
                    // each draw.
                    var paint = new Paint
                    {
                        Color = element.StrokeColor.ToAndroid(),
                        TextSize = Resize(element.FontSize.Invoke()),
                        TextAlign = ConvertToAndroidTextAlignment(element.TextAlignment)
                    };

                    // Text always uses the default font asset, with no second-font choice.
                    paint.SetTypeface(Typeface.CreateFromAsset(Context.ApplicationContext.Assets, "BueffelnFont.ttf"));

                    // Android draws text with its baseline at the y value, so the area's Y marks
                    // the baseline, not the top of the text.
                    canvas.DrawText(text,
                        Resize(x), Resize(drawingArea.Y),
                        paint);
                }
                else if (canvasElement is RectangleElement)
                {
                    var element = (RectangleElement)canvasElement;
                    RectF rect;
                    // Scaled to pixels once here; the stroked modes reduce it further below.
                    var borderRadius = Resize(element.BorderRadius);
                    Paint paint;
                    switch (element.CanvasDrawMode)
                    {
                        case CanvasDrawMode.DrawBorder:
                            // Left, Top, Right and Bottom give the same box that the other shapes
                            // build from X, Y, X + Width and Y + Height.
                            rect = new RectF(Resize(drawingArea.Left), Resize(drawingArea.Top), Resize(drawingArea.Right),
                                Resize(drawingArea.Bottom));
                            // Reduces the corner radius for the stroke, in the same way the circle
                            // case reduces its radius.
                            borderRadius -= element.StrokeThickness;
                            paint = new Paint();
                            paint.Flags = PaintFlags.AntiAlias;
                            paint.SetStyle(Paint.Style.Stroke);
                            paint.StrokeWidth = Resize(element.StrokeThickness);
                            paint.StrokeCap = Paint.Cap.Butt;
                            paint.Color = element.StrokeColor.ToAndroid();
                            canvas.DrawRoundRect(rect, borderRadius, borderRadius, paint);
                            break;
                        case CanvasDrawMode.Fill:
                            rect = new RectF(Resize(drawingArea.Left), Resize(drawingArea.Top), Resize(drawingArea.Right),
                                Resize(drawingArea.Bottom));
                            paint = new Paint();
                            paint.SetStyle(Paint.Style.FillAndStroke);
                            paint.Color = element.FillColor.ToAndroid();
                            canvas.DrawRoundRect(rect, borderRadius, borderRadius, paint);
                            break;
                        case CanvasDrawMode.DrawAndFill:
                            rect = new RectF(Resize(drawingArea.Left), Resize(drawingArea.Top), Resize(drawingArea.Right),
                                Resize(drawingArea.Bottom));
                            paint = new Paint();
                            paint.SetStyle(Paint.Style.FillAndStroke);
                            paint.Color = element.FillColor.ToAndroid();
                            canvas.DrawRoundRect(rect, borderRadius, borderRadius, paint);
                            // The fill keeps the full corner radius and is drawn first; the stroke
                            // is then drawn over the same rectangle with the reduced radius.
                            borderRadius -= element.StrokeThickness;
                            paint.Flags = PaintFlags.AntiAlias;
                            paint.SetStyle(Paint.Style.Stroke);
                            paint.StrokeWidth = Resize(element.StrokeThickness);
                            paint.StrokeCap = Paint.Cap.Butt;
                            paint.Color = element.StrokeColor.ToAndroid();
                            canvas.DrawRoundRect(rect, borderRadius, borderRadius, paint);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Converts units to pixels; with density 2.75, a length of 8 becomes 22.
        /// </summary>
        private float Resize(float input)
        {
            return input * density;
        }

        /// <summary>
        /// Lets double values from Forms geometry go through the same scaling.
        /// </summary>
        private float Resize(double input)
        {
            return Resize((float)input);
        }

        /// <summary>
        /// Matches the x anchor chosen for text: Start maps to left, Center to center and End to
        /// right. Any other value maps to left, just as the x switch falls back to the area's left
        /// edge.
        /// </summary>
        private Paint.Align ConvertToAndroidTextAlignment(Xamarin.Forms.TextAlignment alignment)
        {
            switch (alignment)
            {
                case Xamarin.Forms.TextAlignment.Start:
                    return Paint.Align.Left;
                case Xamarin.Forms.TextAlignment.Center:
                    return Paint.Align.Center;
                case Xamarin.Forms.TextAlignment.End:
                    return Paint.Align.Right;
                default:
                    return Paint.Align.Left;
            }
        }
    }
}

/*
 * Draws a filled quarter circle as two stacked 90-degree arcs. The outer arc takes its color from
 * the view's property named by BoxView.ColorProperty. The inner arc is inset by 2 units on each
 * side and takes FillColor, so the outer arc shows as a border. Each arc is drawn in a rectangle
 * twice the view's width and height. CircleRotation sets the arcs' start angle and shifts that
 * rectangle so only the wanted quarter of the circle lies inside the view.
 */
namespace Bueffeln.Controls
{
	using Xamarin.Forms;

	public class QuarterCircleView : XamarinCanvasView
	{
		public static readonly BindableProperty CircleRotationProperty =
			BindableProperty.Create(nameof(CircleRotation),
				typeof(RotationType),
				typeof(QuarterCircleView),
				RotationType.TopLeft,
				BindingMode.OneWay,
				null, CircleRotationProperty_Changed);

		public RotationType CircleRotation
		{
			get => (RotationType)GetValue(CircleRotationProperty);
			set => SetValue(CircleRotationProperty, value);
		}

		public static readonly BindableProperty FillColorProperty =
			 BindableProperty.Create(nameof(FillColor),
				typeof(Color),
				typeof(QuarterCircleView),
				Color.Default,
				BindingMode.OneWay);

		public Color FillColor
		{
			get => (Color)GetValue(FillColorProperty);
			set => SetValue(FillColorProperty, value);
		}

		public enum RotationType
		{
			TopLeft,
			TopRight,
			BottomLeft,
			BottomRight,
		}

		/// <summary>
		/// These start angles and rectangles match the TopLeft case of the rotation callback, which
		/// is the property's default.
		/// </summary>
		public QuarterCircleView() : base()
		{
			// DrawingArea is a function, so Width and Height are read at draw time and the arc
			// follows later size changes.
			arcStroke = new ArcElement(this)
			{
				CanvasDrawMode = CanvasDrawMode.Fill,
				Angle = 90f,
				StartAngle = -90f,
				DrawingArea = () => new Rectangle(0, 0, Width * 2, Height * 2),
			};

			arcStroke.SetBinding(CanvasElement.FillColorProperty,
				new Binding()
				{
					Path = BoxView.ColorProperty.PropertyName,
					Source = this
				});

			CanvasElements.Add(arcStroke);

			arcFill = new ArcElement(this)
			{
				CanvasDrawMode = CanvasDrawMode.Fill,
				Angle = 90f,
				StartAngle = -90f,
				DrawingArea = () => new Rectangle(2, 2, Width * 2 - 4, Height * 2 - 4),
			};

			arcFill.SetBinding(CanvasElement.FillColorProperty,
				new Binding()
				{
					Path = FillColorProperty.PropertyName,
					Source = this
				});

			CanvasElements.Add(arcFill);
		}

		ArcElement arcStroke;
		ArcElement arcFill;

		/// <summary>
		/// Resets both arcs' start angle and drawing-area functions, shifting the rectangle by
		/// minus Width and/or minus Height to move the circle's center onto a corner. For example,
		/// with Width 100 and Height 50, TopRight gives the outer arc the rectangle (-100, 0, 200,
		/// 100), centered on (0, 50), the view's bottom-left corner.
		/// </summary>
		static void CircleRotationProperty_Changed(BindableObject bindable, object oldValue, object newValue)
		{
			QuarterCircleView view = (QuarterCircleView)bindable;

			switch (view.CircleRotation)
			{
				case RotationType.TopLeft:
					view.arcStroke.StartAngle = -90f;
					view.arcFill.StartAngle = -90f;

					view.arcStroke.DrawingArea = () => new Rectangle(0, 0, view.Width * 2, view.Height * 2);
					view.arcFill.DrawingArea = () => new Rectangle(2, 2, view.Width * 2 - 4, view.Height * 2 - 4);
					break;
				case RotationType.TopRight:
					view.arcStroke.StartAngle = 0f;
					view.arcFill.StartAngle = 0f;

					view.arcStroke.DrawingArea = () => new Rectangle(-view.Width, 0, view.Width * 2, view.Height * 2);
					view.arcFill.DrawingArea = () => new Rectangle(2 - view.Width, 2, view.Width * 2 - 4, view.Height * 2 - 4);
					break;
				case RotationType.BottomLeft:
					view.arcStroke.StartAngle = 180f;
					view.arcFill.StartAngle = 180f;

					view.arcStroke.DrawingArea = () => new Rectangle(0, -view.Height, view.Width * 2, view.Height * 2);
					view.arcFill.DrawingArea = () => new Rectangle(2, 2 - view.Height, view.Width * 2 - 4, view.Height * 2 - 4);
					break;
				case RotationType.BottomRight:
					view.arcStroke.StartAngle = 90f;
					view.arcFill.StartAngle = 90f;

					view.arcStroke.DrawingArea = () => new Rectangle(-view.Width, -view.Height, view.Width * 2, view.Height * 2);
					view.arcFill.DrawingArea = () => new Rectangle(2 - view.Width, 2 - view.Height, view.Width * 2 - 4, view.Height * 2 - 4);
					break;
			}
		}
	}
}

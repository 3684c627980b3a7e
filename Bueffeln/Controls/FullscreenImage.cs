/*
 * Scales one image to cover the whole layout, keeping the aspect ratio set by ImageWidth and
 * ImageHeight, and centers it so the overflow is cut evenly from both sides, recomputing its
 * bounds on each size change.
 */
using System;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
	public class FullscreenImage : AbsoluteLayout
	{
		public static readonly BindableProperty ImageWidthProperty = BindableProperty.Create("ImageWidth", typeof(int), typeof(FullscreenImage), 1, BindingMode.OneWay);
		public static readonly BindableProperty ImageHeightProperty = BindableProperty.Create("ImageHeight", typeof(int), typeof(FullscreenImage), 1, BindingMode.OneWay);
		public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(FullscreenImage), null, BindingMode.OneWay);

		Image image;

		public int ImageWidth
		{
			get { return (int)GetValue(ImageWidthProperty); }
			set { SetValue(ImageWidthProperty, value); }
		}

		public int ImageHeight
		{
			get { return (int)GetValue(ImageHeightProperty); }
			set { SetValue(ImageHeightProperty, value); }
		}

		public ImageSource Source
		{
			get { return (ImageSource)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		public FullscreenImage()
		{
			image = new Image();
			// Forwards this control's Source to the inner image.
			image.SetBinding(Image.SourceProperty, new Binding(SourceProperty.PropertyName, source: this));
			Children.Add(image);

			SizeChanged += FullscreenImage_SizeChanged;
		}

		void FullscreenImage_SizeChanged(object sender, EventArgs e)
		{
			// Skips size events that come before the layout has a measured size.
			if (Width > 0 && Height > 0)
			{
				double scaleX = Width / ImageWidth;
				double scaleY = Height / ImageHeight;
				// Taking the larger scale makes the image cover both axes: a 400x300 layout and a
				// 200x100 image give scales 2 and 3, so the image is 600x300 and placed at (-100,
				// 0).
				double width = scaleX > scaleY ? ImageWidth * scaleX : ImageWidth * scaleY;
				double height = scaleX > scaleY ? ImageHeight * scaleX : ImageHeight * scaleY;
				SetLayoutBounds(image, new Rectangle(new Point(Width / 2 - width / 2, Height / 2 - height / 2), new Size(width, height)));
			}
		}
	}
}

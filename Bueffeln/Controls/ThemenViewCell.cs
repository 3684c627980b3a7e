/*
 * A topic list row showing an icon with a small status badge over its lower right corner, a label
 * and a right-pointing arrow, with a separator line along the bottom. Text, Icon and StatusIcon
 * are bindable properties of the cell, and its controls bind to them with the cell as source.
 * RowHeight feeds the cell's Height through a property-changed callback. The controls are built
 * once in the constructor and only their bound values change afterwards.
 */
using Bueffeln.Logic;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class ThemenViewCell : ViewCell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
                propertyName: "Text",
                returnType: typeof(string),
                declaringType: typeof(ThemenViewCell),
                defaultValue: "",
                defaultBindingMode: BindingMode.OneWay);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Stored on the cell for callers; none of the controls built in SetControls bind to it.
        /// </summary>
        public static readonly BindableProperty ThemaIdProperty = BindableProperty.Create(
                propertyName: "ThemaId",
                returnType: typeof(string),
                declaringType: typeof(ThemenViewCell),
                defaultValue: "",
                defaultBindingMode: BindingMode.OneWay);
        public string ThemaId
        {
            get { return (string)GetValue(ThemaIdProperty); }
            set { SetValue(ThemaIdProperty, value); }
        }
               
        public static readonly BindableProperty IconProperty =
                BindableProperty.Create("Icon", typeof(ImageSource), typeof(ThemenViewCell), null, BindingMode.OneWay);
        public ImageSource Icon 
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static readonly BindableProperty StatusIconProperty =
                BindableProperty.Create("StatusIcon", typeof(ImageSource), typeof(ThemenViewCell), null, BindingMode.OneWay);
        public ImageSource StatusIcon 
        {
            get { return (ImageSource)GetValue(StatusIconProperty); }
            set { SetValue(StatusIconProperty, value); }
        }

        /// <summary>
        /// The callback runs only when the value actually changes. The 50.0 default by itself
        /// therefore never reaches Height; it takes effect only once RowHeight is assigned a
        /// different value, for example 60.
        /// </summary>
        public readonly static BindableProperty RowHeightProperty =
            BindableProperty.Create("RowHeight", typeof(double), typeof(ThemenViewCell), 50.0, BindingMode.OneWay, null, RowHeightProperty_Changed);

        /// <summary>
        /// Casts without checks, so only this cell type and double values can reach it.
        /// </summary>
        static void RowHeightProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((ThemenViewCell)bindable).Height = (double)newValue;
        }

        public double RowHeight
        {
            get { return (double)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }

        public ThemenViewCell()
        {         
            SetControls();
        }

        private void SetControls()
        {
            var grid = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                    {
                        new ColumnDefinition() {Width = 50},
                        new ColumnDefinition() { Width = GridLength.Star },
                        new ColumnDefinition() {Width = 40 }
                    }
            };

            var image = new BueffelnImage()
            {
                Margin = new Thickness(5, 7, 5, 7)
            };
            // The final argument makes this cell the binding source; the nulls leave out
            // converter, parameter and string format.
            image.SetBinding(Image.SourceProperty, new Binding("Icon", BindingMode.Default, null, null, null, this));
            grid.Children.Add(image, 0, 0);

            // Shares cell (0, 0) with the icon. A left and top margin of 25 pushes it into the
            // lower right of the 50-wide column, and the −5 right margin lets it reach 5 points
            // past the column edge. A fully transparent background keeps the icon underneath
            // visible around the badge.
            var statusImage = new BueffelnImage()
            {
                Margin = new Thickness(25, 25, -5, 0),
                BackgroundColor = Color.FromRgba(0, 0, 0, 0)
            };
            statusImage.SetBinding(Image.SourceProperty, new Binding("StatusIcon", BindingMode.Default, null, null, null, this));
            grid.Children.Add(statusImage, 0, 0);

            var label = new Label
            {
                Margin = new Thickness(12, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize
            };
            label.SetBinding(Label.TextProperty, new Binding("Text", BindingMode.Default, null, null, null, this));

            // On iOS only, the label uses the font family from the configuration service.
            if(Device.RuntimePlatform == "iOS")
                label.FontFamily = BueffelnHelper.GetService<IConfigurationHandler>().GetFontName();
                
            grid.Children.Add(label, 1, 0);

            // A fixed image, not bound. Turning it −90 degrees makes the downward accordion
            // graphic point right.
            var arrowImage = new BueffelnImage()
            {
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Controls.icn_accordion_black_DOWNx2.png"),
                Rotation = -90,
            };
            grid.Children.Add(arrowImage, 2, 0);

            var lineBox = new BoxView()
            {
                Color = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor"),
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End
            };
            // The arguments 1 and 3 match this grid's one row and three columns, so the separator
            // spans the full width at the bottom.
            grid.AddChild(lineBox, 0, 0, 1, 3);

            View = grid;
        }
    }
}

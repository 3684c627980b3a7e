/*
 * Extends Entry with five bindable values for border color, border width, border radius, left
 * padding and right padding. Each value is exposed as a CLR property over GetValue and SetValue.
 * The class itself never reads these values, so it only stores them for whatever consumes them.
 */
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class BorderedEntry : Entry
    {
        /// <summary>
        /// Defaults to transparent, so no border color shows until one is set. Like the other four
        /// properties, it binds two-way.
        /// </summary>
        public static BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(BorderedEntry), Color.Transparent, BindingMode.TwoWay, propertyChanged: null, validateValue: null, coerceValue: null, defaultValueCreator: null);
        /// <summary>
        /// Width and radius are stored as float and both default to 1. The getters cast back to
        /// float, matching the type given here.
        /// </summary>
        public static BindableProperty BorderWidthProperty = BindableProperty.Create("BorderWidth", typeof(float), typeof(BorderedEntry), 1f, BindingMode.TwoWay, propertyChanged: null, validateValue: null, coerceValue: null, defaultValueCreator: null);
        public static BindableProperty BorderRadiusProperty = BindableProperty.Create("BorderRadius", typeof(float), typeof(BorderedEntry), 1f, BindingMode.TwoWay, propertyChanged: null, validateValue: null, coerceValue: null, defaultValueCreator: null);
        /// <summary>
        /// The two paddings are whole numbers, each defaulting to 5, and are set independently for
        /// the left and right sides.
        /// </summary>
        public static BindableProperty LeftPaddingProperty = BindableProperty.Create("LeftPadding", typeof(int), typeof(BorderedEntry), 5, BindingMode.TwoWay, propertyChanged: null, validateValue: null, coerceValue: null, defaultValueCreator: null);
        public static BindableProperty RightPaddingProperty = BindableProperty.Create("RightPadding", typeof(int), typeof(BorderedEntry), 5, BindingMode.TwoWay, propertyChanged: null, validateValue: null, coerceValue: null, defaultValueCreator: null);

        /// <summary>
        /// Each wrapper holds no state of its own; the values live in the bindable property store,
        /// so bindings and styles see the same value these getters return.
        /// </summary>
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
        public float BorderWidth
        {
            get { return (float)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }
        public float BorderRadius
        {
            get { return (float)GetValue(BorderRadiusProperty); }
            set { SetValue(BorderRadiusProperty, value); }
        }
        public int LeftPadding
        {
            get { return (int)GetValue(LeftPaddingProperty); }
            set { SetValue(LeftPaddingProperty, value); }
        }
        public int RightPadding
        {
            get { return (int)GetValue(RightPaddingProperty); }
            set { SetValue(RightPaddingProperty, value); }
        }
    }
}

/*
 * Shows one truncated line of text for a list item, bound to the cell's own Text property, and
 * copies RowHeight into the cell's Height whenever RowHeight changes.
 */
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// List row for an ObjectCellContent: one line of text; the row height follows RowHeight.
    /// </summary>
    public class ObjectViewCell : ViewCell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ObjectViewCell), string.Empty);
        public static readonly BindableProperty ObjectIdProperty = BindableProperty.Create(nameof(ObjectId), typeof(string), typeof(ObjectViewCell), null);
        /// <summary>
        /// The default of 40 is never written to Height, because a default value fires no change
        /// callback. Height only follows once RowHeight is set to a value other than its current
        /// one.
        /// </summary>
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(double), typeof(ObjectViewCell), 40.0, propertyChanged: RowHeightProperty_Changed);

        private static void RowHeightProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((ObjectViewCell)bindable).Height = (double)newValue;
        }

        public ObjectViewCell()
        {
            var label = new Label
            {
                Margin = new Thickness(20, 0),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.DefaultFontSize,
                LineBreakMode = LineBreakMode.TailTruncation,
            };
            // The binding source is the cell itself, so the label follows the cell's Text property
            // rather than the item's fields directly.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

            View = label;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// The id of the object the row stands for.
        /// </summary>
        public string ObjectId
        {
            get => (string)GetValue(ObjectIdProperty);
            set => SetValue(ObjectIdProperty, value);
        }

        public double RowHeight
        {
            get => (double)GetValue(RowHeightProperty);
            set => SetValue(RowHeightProperty, value);
        }
    }
}

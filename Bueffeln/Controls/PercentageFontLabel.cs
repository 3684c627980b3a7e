/*
 * A label whose font size is a fraction of a reference length: the fixed reference value when it
 * is positive, otherwise the parent view's height. The size is recomputed when either bindable
 * property changes and whenever the parent view's size changes, through a handler attached when
 * the parent is set.
 */
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class PercentageFontLabel : Label
    {
        /// <summary>
        /// The fraction is a multiplier, not a percent value, e.g. 0.05 means five percent of the
        /// reference.
        /// </summary>
        public static readonly BindableProperty PercentageFontSizeProperty = BindableProperty.Create("PercentageFontSize", typeof(double), typeof(PercentageFontLabel), 0.0, BindingMode.OneWay, null, PercentageFontSize_Changed, null, null, null);

        static void PercentageFontSize_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((PercentageFontLabel)bindable).RecalcFontSize();
        }

        public double PercentageFontSize
        {
            get => (double)GetValue(PercentageFontSizeProperty);
            set => SetValue(PercentageFontSizeProperty, value);
        }

        public static readonly BindableProperty FixedReferenceValueProperty = BindableProperty.Create("FixedReferenceValue", typeof(double), typeof(PercentageFontLabel), 0.0, BindingMode.OneWay, null, FixedReferenceValue_Changed, null, null, null);

        static void FixedReferenceValue_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((PercentageFontLabel)bindable).RecalcFontSize();
        }

        public double FixedReferenceValue
        {
            get => (double)GetValue(FixedReferenceValueProperty);
            set => SetValue(FixedReferenceValueProperty, value);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Only View parents raise SizeChanged, so any other parent gets no resize tracking.
            if (Parent is View)
            {
                ((View)Parent).SizeChanged += Parent_SizeChanged;
            }
        }

        private void Parent_SizeChanged(object sender, System.EventArgs e)
        {
            RecalcFontSize();
        }

        void RecalcFontSize()
        {
            // A positive fixed value takes precedence over the parent's height, e.g. 800 with 0.02
            // gives a font size of 16.
            if (FixedReferenceValue > 0)
            {
                FontSize = FixedReferenceValue * PercentageFontSize;
                return;
            }
            // Otherwise the size is a share of the parent view's height, e.g. 0.1 of 300 gives 30;
            // with zero percentage or a parent that is no view nothing changes.
            if (PercentageFontSize > 0 && Parent is View parent)
            {
                FontSize = parent.Height * PercentageFontSize;
            }
        }
    }
}

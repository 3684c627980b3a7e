using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// Base of the foldable sections: a header on top and a body that shows only while
    /// IsExpanded. IsExpanded binds both ways, so the open state can live in the view model.
    /// </summary>
    public abstract class AccordionItem : StackLayout
    {
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(AccordionItem), false, BindingMode.TwoWay, propertyChanged: IsExpandedProperty_Changed);

        protected AccordionItem()
        {
            Spacing = 0;
        }

        private static void IsExpandedProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((AccordionItem)bindable).OnIsExpandedChanged();
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        protected abstract void OnIsExpandedChanged();
    }
}

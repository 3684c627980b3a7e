/*
 * Shows a bold translated title above a vertical list of topics, with one ThemenAuswahlElement per
 * entry in the view model's Model.ThemenList. SetBindingContext creates the view model and
 * GetContent reads it, so the base class must call SetBindingContext first.
 */
using Bueffeln.Controls;
using Bueffeln.ViewModel;
using Xamarin.Forms;

namespace Bueffeln.Views
{
    public class ThemenAuswahlView : BackgroundViewBase
    {
        /// <summary>
        /// Assigned only in SetBindingContext; GetContent dereferences it, so it is null if that
        /// order is broken.
        /// </summary>
        private ThemenAuswahlViewModel viewModel;
        private StackLayout itemsListLayout;
        private Grid grid;

        protected override View GetContent()
        {
            grid = new Grid
            {
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Star},

                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var label = new Label
            {
                Text = BueffelnHelper.Translate("ThemenAuswahlView_Titel"),
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 5, 0, 10),
                TextColor = BueffelnHelper.GetStyle().DefaultTextColor,
                FontSize = Fonts.DefaultFontSize,
                FontAttributes = FontAttributes.Bold
            };

            grid.Children.Add(label, 0, 0);

            // Each item binds to its own list entry, which becomes the element's binding context.
            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                var themenAuswahlElement = new ThemenAuswahlElement();

                themenAuswahlElement.SetBinding(ThemenAuswahlElement.ThemaIdProperty, new Binding("ThemaId"));
                themenAuswahlElement.SetBinding(ThemenAuswahlElement.TextProperty, new Binding("Text"));
                themenAuswahlElement.SetBinding(ThemenAuswahlElement.IconProperty, new Binding("Icon"));
                themenAuswahlElement.SetBinding(ThemenAuswahlElement.IsExpandedProperty, new Binding("IsExpanded"));
                themenAuswahlElement.SetBinding(ThemenAuswahlElement.IsVollversionProperty, new Binding("IsVollversion"));
                themenAuswahlElement.SetBinding(ThemenAuswahlElement.FrameBackgroundColorProperty, new Binding("FrameBackgroundColor"));
                themenAuswahlElement.SetBinding(ThemenAuswahlElement.FrameTextColorProperty, new Binding("FrameTextColor"));
                // The tap command lives on the view model, not on the list entry, so this binding
                // names viewModel explicitly as its source instead of the item.
                themenAuswahlElement.SetBinding(ThemenAuswahlElement.TapCommandProperty, new Binding("TapThemaCommand", source: viewModel));

                return themenAuswahlElement;
            });

            // A StackLayout with BindableLayout creates every item at once without virtualization.
            itemsListLayout = new StackLayout
            {
                IsVisible = true,
                Margin = new Thickness(10, 0),
                Spacing = 0
            };
            
            // BindableLayout adds and removes items as the collection changes only if ThemenList
            // raises collection change notifications; replacing the whole list object is not
            // picked up, because the source is set once here and not bound.
            BindableLayout.SetItemsSource(itemsListLayout, viewModel.Model.ThemenList);
            BindableLayout.SetItemTemplate(itemsListLayout, dataTemplate);

            // Row 1 has star height, so the list takes all space below the title.
            grid.Children.Add(itemsListLayout, 0, 1);

            return grid;
        }

        protected override void SetBindingContext()
        {
            // A new view model is created each call and becomes the page's binding context.
            viewModel = new ThemenAuswahlViewModel(this);
            BindingContext = viewModel;
        }
    }
}

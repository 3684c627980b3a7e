/*
 * Builds a foldable list from a fixed header grid and a stack of rows that LoadItems rebuilds from
 * scratch. LoadItems runs whenever ListViewItems or ListViewItemTemplate is set, so either may
 * come first, and rows appear once both are present. Folding only flips the visibility of the
 * finished rows and the rotation of the arrow in OnIsExpandedChanged, which the base class calls
 * on each change of IsExpanded.
 */
using System.Collections;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// A foldable list: a header with icon and text, and below it one row per item of
    /// ListViewItems, made from ListViewItemTemplate and shown while open. A tap on the header
    /// opens and closes it. A ViewCell template gives its View as the row, with the item as the
    /// cell's BindingContext.
    /// </summary>
    public class AccordionListView : AccordionItem
    {
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(AccordionListView), string.Empty);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(AccordionListView), null);
        /// <summary>
        /// Setting a new collection rebuilds all rows. Adding to or removing from the same
        /// collection is not watched, so the rows follow such changes only when the property is set
        /// again.
        /// </summary>
        public static readonly BindableProperty ListViewItemsProperty = BindableProperty.Create(nameof(ListViewItems), typeof(IEnumerable), typeof(AccordionListView), null, propertyChanged: (bindable, oldValue, newValue) => ((AccordionListView)bindable).LoadItems());

        private readonly BueffelnImage collapseIcon;
        private readonly StackLayout itemsLayout;
        private DataTemplate listViewItemTemplate;

        public AccordionListView()
        {
            // Three columns: 50 for the icon, the rest for the text and 40 for the arrow.
            var header = new Grid
            {
                HeightRequest = 50,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 50 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 40 },
                }
            };

            var icon = new BueffelnImage { Margin = new Thickness(5) };
            // Bound with this control as source, so the header follows Icon and HeaderText
            // whatever BindingContext the control inherits.
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Icon), source: this));
            header.Children.Add(icon, 0, 0);

            var headerLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.DefaultFontSize,
                FontAttributes = FontAttributes.Bold,
            };
            headerLabel.SetBinding(Label.TextProperty, new Binding(nameof(HeaderText), source: this));
            header.Children.Add(headerLabel, 1, 0);

            // The down arrow is turned to point right while the list is closed.
            collapseIcon = new BueffelnImage
            {
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Controls.icn_accordion_black_DOWNx2.png"),
                Margin = new Thickness(10),
                Rotation = -90,
            };
            header.Children.Add(collapseIcon, 2, 0);

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsExpanded = !IsExpanded;
            // The tap sits on the header grid only, so taps on the rows never fold the list.
            header.GestureRecognizers.Add(tap);
            Children.Add(header);

            // Hidden from the start to match the closed default of IsExpanded. The rows are still
            // built while closed, so opening only shows them.
            itemsLayout = new StackLayout { Spacing = 0, IsVisible = false };
            Children.Add(itemsLayout);
        }

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public IEnumerable ListViewItems
        {
            get => (IEnumerable)GetValue(ListViewItemsProperty);
            set => SetValue(ListViewItemsProperty, value);
        }

        public DataTemplate ListViewItemTemplate
        {
            get => listViewItemTemplate;
            set
            {
                listViewItemTemplate = value;
                LoadItems();
            }
        }

        private void LoadItems()
        {
            // Cleared first, so a null list or template leaves the list empty instead of showing
            // rows of the previous data.
            itemsLayout.Children.Clear();
            if (ListViewItems == null || ListViewItemTemplate == null)
            {
                return;
            }

            foreach (object item in ListViewItems)
            {
                // Each item gets its own new instance from the template.
                var content = (BindableObject)ListViewItemTemplate.CreateContent();
                content.BindingContext = item;
                // A ViewCell is not a View and cannot go into a StackLayout, so its View is added;
                // any other template content is taken as the row directly.
                itemsLayout.Children.Add(content is ViewCell cell ? cell.View : (View)content);
            }
        }

        protected override void OnIsExpandedChanged()
        {
            itemsLayout.IsVisible = IsExpanded;
            collapseIcon.Rotation = IsExpanded ? 0 : -90;
        }
    }
}

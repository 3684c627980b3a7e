using System;
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// A foldable list of the search page: a coloured header, the rows made from the item
    /// template while open, and a footer that stays visible. With showHeaderText false the header
    /// holds a search field instead of HeaderText: Enter runs ListSearchCommand, the cross runs
    /// ClearSearchCommand. The arrow, and on text headers the whole header, opens and closes it.
    /// </summary>
    public class FoldingListView : AccordionItem
    {
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(FoldingListView), string.Empty);
        public static readonly BindableProperty ListViewItemsProperty = BindableProperty.Create(nameof(ListViewItems), typeof(IEnumerable), typeof(FoldingListView), null, propertyChanged: ListViewItemsProperty_Changed);
        /// <summary>
        /// Two-way by default, so text typed in the search field reaches the view model without a
        /// mode on the binding.
        /// </summary>
        public static readonly BindableProperty ListSearchTextProperty = BindableProperty.Create(nameof(ListSearchText), typeof(string), typeof(FoldingListView), string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty ListSearchCommandProperty = BindableProperty.Create(nameof(ListSearchCommand), typeof(ICommand), typeof(FoldingListView), null);
        public static readonly BindableProperty ClearSearchCommandProperty = BindableProperty.Create(nameof(ClearSearchCommand), typeof(ICommand), typeof(FoldingListView), null);

        private readonly Grid header;
        private readonly Label headerLabel;
        private readonly BoxView headerLine;
        private readonly BueffelnImage collapseIcon;
        private readonly StackLayout itemsLayout;
        private readonly ContentView footer;
        private bool isBlackCollapseIcon;

        public FoldingListView(DataTemplate listViewItemTemplate, bool showHeaderText)
        {
            // Columns: the text or search field takes the rest, the clear cross takes its own
            // width and the arrow takes 40.
            header = new Grid
            {
                HeightRequest = 50,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = 40 },
                }
            };

            // One recognizer serves the header and the arrow, so both toggle the same way.
            var toggleTap = new TapGestureRecognizer();
            toggleTap.Tapped += (s, e) => IsExpanded = !IsExpanded;

            if (showHeaderText)
            {
                headerLabel = new Label
                {
                    Margin = new Thickness(20, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = Fonts.DefaultFontSize,
                    FontAttributes = FontAttributes.Bold,
                };
                headerLabel.SetBinding(Label.TextProperty, new Binding(nameof(HeaderText), source: this));
                header.Children.Add(headerLabel, 0, 0);
                // On a text header the whole grid is tappable. The search header does not get the
                // recognizer, so taps in the field never fold the list.
                header.GestureRecognizers.Add(toggleTap);
            }
            else
            {
                var searchEntry = new Entry
                {
                    Margin = new Thickness(15, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = Fonts.DefaultFontSize,
                    Placeholder = BueffelnHelper.Translate("SucheView"),
                };
                searchEntry.SetBinding(Entry.TextProperty, new Binding(nameof(ListSearchText), BindingMode.TwoWay, source: this));
                // Runs on Enter, after the two-way binding has already pushed the typed text into
                // ListSearchText.
                searchEntry.Completed += (s, e) => ListSearchCommand?.Execute(ListSearchText);
                header.Children.Add(searchEntry, 0, 0);

                var clearLabel = new Label
                {
                    Text = "X",
                    Margin = new Thickness(10, 0),
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = Fonts.DefaultFontSize,
                };
                var clearTap = new TapGestureRecognizer();
                clearTap.Tapped += (s, e) =>
                {
                    // Cleared before the command runs, so ClearSearchCommand sees an empty
                    // ListSearchText.
                    ListSearchText = string.Empty;
                    ClearSearchCommand?.Execute(null);
                };
                clearLabel.GestureRecognizers.Add(clearTap);
                header.Children.Add(clearLabel, 1, 0);
            }

            // The down arrow is turned to point right while the list is closed.
            collapseIcon = new BueffelnImage
            {
                Margin = new Thickness(10),
                Rotation = -90,
            };
            // The arrow toggles the list in both header kinds.
            collapseIcon.GestureRecognizers.Add(toggleTap);
            header.Children.Add(collapseIcon, 2, 0);
            // This has to come after collapseIcon exists, because the setter loads the picture
            // into it; it gives the black arrow by default.
            IsBlackCollapseIcon = true;
            Children.Add(header);

            headerLine = new BoxView { HeightRequest = 2, Color = BueffelnHelper.GetStyle().DefaultSeperatorLineColor };
            Children.Add(headerLine);

            // Hidden from the start, matching the closed default of IsExpanded.
            itemsLayout = new StackLayout { Spacing = 0, IsVisible = false };
            // The template is fixed here, and each item of ListViewItems gets a row made from it.
            BindableLayout.SetItemTemplate(itemsLayout, listViewItemTemplate);
            Children.Add(itemsLayout);

            // The footer sits outside itemsLayout, so it stays visible while the list is closed.
            footer = new ContentView { HeightRequest = 44 };
            Children.Add(footer);
        }

        private static void ListViewItemsProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            // BindableLayout follows a collection that reports its changes, so rows are added and
            // removed along with its items.
            BindableLayout.SetItemsSource(((FoldingListView)bindable).itemsLayout, (IEnumerable)newValue);
        }

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        public IEnumerable ListViewItems
        {
            get => (IEnumerable)GetValue(ListViewItemsProperty);
            set => SetValue(ListViewItemsProperty, value);
        }

        public string ListSearchText
        {
            get => (string)GetValue(ListSearchTextProperty);
            set => SetValue(ListSearchTextProperty, value);
        }

        public ICommand ListSearchCommand
        {
            get => (ICommand)GetValue(ListSearchCommandProperty);
            set => SetValue(ListSearchCommandProperty, value);
        }

        public ICommand ClearSearchCommand
        {
            get => (ICommand)GetValue(ClearSearchCommandProperty);
            set => SetValue(ClearSearchCommandProperty, value);
        }

        public Color HeaderColor
        {
            get => header.BackgroundColor;
            set => header.BackgroundColor = value;
        }

        public Color HeaderColorLine
        {
            get => headerLine.Color;
            set => headerLine.Color = value;
        }

        public Color HeaderTextColor
        {
            // In search mode there is no label, so the getter gives Color.Default and the setter
            // does nothing.
            get => headerLabel?.TextColor ?? Color.Default;
            set
            {
                if (headerLabel != null)
                {
                    headerLabel.TextColor = value;
                }
            }
        }

        public bool IsBlackCollapseIcon
        {
            get => isBlackCollapseIcon;
            set
            {
                isBlackCollapseIcon = value;
                // Only the picture changes and the rotation is kept, so the arrow still shows the
                // current state.
                collapseIcon.Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig(value ? "Controls.icn_accordion_black_DOWNx2.png" : "Controls.icn_accordion_white_DOWNx2.png");
            }
        }

        /// <summary>
        /// Recolours the footer for the open (true) and the closed state; it gets the ContentView
        /// that holds the footer.
        /// </summary>
        public Func<ContentView, bool, bool> ChangeFooterColor { get; set; }

        public View FooterContent_FoldingListView
        {
            get => footer.Content;
            set
            {
                footer.Content = value;
                // Called here too, so new footer content gets the colour of the current state.
                // ChangeFooterColor has to be set first, or the content keeps its own colours
                // until the next fold.
                ChangeFooterColor?.Invoke(footer, IsExpanded);
            }
        }

        protected override void OnIsExpandedChanged()
        {
            // The rows are only hidden, not rebuilt, so they keep their state while the list is
            // closed.
            itemsLayout.IsVisible = IsExpanded;
            collapseIcon.Rotation = IsExpanded ? 0 : -90;
            ChangeFooterColor?.Invoke(footer, IsExpanded);
        }
    }
}

/*
 * Shows the items of ItemsSource as a vertical list in a StackLayout inside a ScrollView, with a
 * separator line between consecutive items. Item views are built lazily, one every 25 ms, while
 * fewer than eleven are shown or less than two viewport heights remain below the visible area.
 * Tapping an item runs SelectedItemCommand with that item, and LoadItemForIndex receives each
 * index before its item is read. The running flag keeps a single FillView loop active; a loop that
 * sees ItemsSource replaced stops and starts over for the new source.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class RepeaterViewLargeDataVertical : ContentView
    {
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterViewLargeDataVertical));

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(System.Collections.IEnumerable), typeof(RepeaterViewLargeDataVertical), propertyChanged: ItemsChanged);

        public static readonly BindableProperty LoadItemForIndexProperty = BindableProperty.Create(nameof(LoadItemForIndex), typeof(ICommand), typeof(RepeaterViewLargeDataVertical));

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItemCommand", typeof(ICommand), typeof(RepeaterViewLargeDataVertical));
        private ScrollView scrollView;
        private StackLayout layout;
        /// <summary>
        /// Index of the last item added; -1 after Reset.
        /// </summary>
        private int lastItemIndex;
        private double newScrollY;
        /// <summary>
        /// Set while a FillView loop runs; calls arriving meanwhile return at once.
        /// </summary>
        private bool running;

        public RepeaterViewLargeDataVertical()
        {
            this.layout = new StackLayout();
            this.scrollView = new ScrollView()
            {
                Content = this.layout
            };
            this.scrollView.PropertyChanged += this.ScrollView_PropertyChanged;
            this.PropertyChanged += this.RepeaterViewLargeData_PropertyChanged;
            this.Content = this.scrollView;
        }

        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public ICommand LoadItemForIndex
        {
            get { return (ICommand)GetValue(LoadItemForIndexProperty); }
            set { SetValue(LoadItemForIndexProperty, value); }
        }

        public ICommand SelectedItemCommand
        {
            get { return (ICommand)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private void RepeaterViewLargeData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Width")
            {
                // Only the first usable width starts a fill; later width changes leave existing
                // items as they are.
                if (this.layout.Children.Count > 0)
                {
                    return;
                }

                this.FillView();
            }
        }

        private void ScrollView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ScrollY")
            {
                this.FillView();
            }
        }

        private void Reset()
        {
            this.layout.Children.Clear();
            this.lastItemIndex = -1;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (this.newScrollY > 0)
            {
                // needs to scroll to avoid flickering when size has changed
                // we will eventually always add new items at the bottom, so let it work also at the bottom
               this.scrollView.ScrollToAsync(0, this.newScrollY, false);
               this.newScrollY = 0;
            }
        }

        /// <summary>
        /// Creates the view for one item. A negative WidthRequest means none was set, so the view
        /// gets the control's width minus its horizontal margins, e.g. Width 400 with margins 10
        /// and 10 gives 380.
        /// </summary>
        private void AddItem(object item)
        {
            var templateContent = this.ItemTemplate.CreateContent() as View;
            templateContent.BindingContext = item;
            var templateWidth = templateContent.WidthRequest;
            if (templateWidth < 0)
            {
                templateWidth = this.Width;
                templateContent.WidthRequest = templateWidth - (templateContent.Margin.Left + templateContent.Margin.Right);
            }

            var tapGesture = new TapGestureRecognizer();
            templateContent.GestureRecognizers.Add(tapGesture);
            // The closure captures this item, so each view reports its own item.
            tapGesture.Tapped += (s, e) =>
            {
                // Tap occured on ItemTemplate View
                this.SelectedItemCommand?.Execute(item);
            };

            // A separator goes before every item except the first, so n items get n - 1 lines.
            if (this.layout.Children.Count > 0)
            {
                this.AddLine(templateContent);
            }

            this.layout.Children.Add(templateContent);
        }

        private void AddLine(View templateContent)
        {
            var line = new SeparatorLine(true, true)
            {
                Margin = new Thickness(35, 0, 35, 0)
            };
            this.layout.Children.Add(line);
        }

        private async void FillView()
        {
            if (this.running)
            {
                return;
            }

            // The source is captured so that a replacement of ItemsSource during the loop can be
            // detected.
            var source = this.ItemsSource;
            try
            {
                this.running = true;
                // The count is taken once for the captured source; a null source gives 0 and no
                // loop.
                var itemCount = source?.Cast<object>().Count() ?? 0;
                if (this.Width > 0)
                {

                    // Unlike the tiled view, the remaining-space check uses the laid-out Height of
                    // the StackLayout rather than a requested height.
                    while (source == this.ItemsSource && this.lastItemIndex + 1 < itemCount && (this.lastItemIndex < 10 || this.layout.Height - (this.scrollView.ScrollY + this.scrollView.Height) < 2 * this.scrollView.Height))
                    {
                        this.lastItemIndex++;
                        // The index is passed before the item is read from the source.
                        this.LoadItemForIndex?.Execute(this.lastItemIndex);
                        var dataItem = source.Cast<object>().ElementAt(this.lastItemIndex);
                        // The view is built on the main thread; the 25 ms pause lets these posts
                        // and layout run.
                        Device.BeginInvokeOnMainThread(() => { this.AddItem(dataItem); });
                        
                        await Task.Delay(25);
                    }
                }
            }
            finally
            {
                this.running = false;
            }

            // ItemsChanged's own FillView call returns early while a loop runs, so after a
            // replacement the fill restarts here for the new source; running is already cleared,
            // so the guard lets it through.
            if (source != this.ItemsSource)
            {
                this.FillView();
            }
        }
        
        private static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var sender = (RepeaterViewLargeDataVertical)bindable;
            // Clears the list; without a width yet, the first Width change starts the fill.
            sender.Reset();
            if (sender.Width > 0)
            {
                sender.FillView();
            }
        }
    }
}

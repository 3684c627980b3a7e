/*
 * Shows the items of ItemsSource as equal-sized tiles that fill rows left to right inside a
 * scrollable AbsoluteLayout, placing each tile by setting its top-left Margin. Tiles are created
 * lazily: FillView adds one item every 25 ms while fewer than eleven are shown or less than two
 * viewport heights of content remain below the visible area. It runs on scroll, on the first
 * usable width and on ItemsSource changes. The cursor fields currentX, currentY and lastItemIndex
 * are shared by Reset, AddItem, RecalculatePosition and FillView, and a width change with tiles
 * present reflows them and stores a scroll target for OnSizeAllocated.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class RepeaterViewLargeData : ContentView
    {
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterViewLargeData));
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterViewLargeData), propertyChanged: ItemsChanged);
        public static readonly BindableProperty LoadDataCommandProperty = BindableProperty.Create(nameof(LoadDataCommand), typeof(ICommand), typeof(RepeaterViewLargeData));
        private ScrollView scrollView;
        private AbsoluteLayout layout;
        /// <summary>
        /// Top-left of the slot for the next tile; AddItem advances it and RecalculatePosition
        /// rebuilds it from zero.
        /// </summary>
        private double currentX;
        private double currentY;
        /// <summary>
        /// Index in ItemsSource of the last item added; -1 after Reset, so the next FillView starts
        /// at index 0.
        /// </summary>
        private int lastItemIndex;
        /// <summary>
        /// Scroll offset computed by RecalculatePosition and applied once by OnSizeAllocated; 0
        /// means nothing is pending.
        /// </summary>
        private double newScrollY;
        private readonly string instanceId = Guid.NewGuid().ToString();

        public RepeaterViewLargeData()
        {
            this.layout = new AbsoluteLayout();
            this.scrollView = new ScrollView()
            {
                Content = layout
            };
            this.scrollView.PropertyChanged += this.ScrollView_PropertyChanged;
            this.PropertyChanged += this.RepeaterViewLargeData_PropertyChanged;
            this.Content = this.scrollView;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public ICommand LoadDataCommand
        {
            get { return (ICommand)GetValue(LoadDataCommandProperty); }
            set { SetValue(LoadDataCommandProperty, value); }
        }

        private void RepeaterViewLargeData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Width")
            {
                // With tiles already present only their positions are redone and the loaded items
                // are kept; with none, this is the first usable width and the initial fill starts.
                if (this.layout.Children.Count > 0)
                {
                    // width size changed
                    RecalculatePosition();
                    return;
                }

                this.Reset();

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
            this.currentX = 0;
            this.currentY = 0;
            this.lastItemIndex = -1;
        }

        private void RecalculatePosition()
        {
            this.currentX = 0;
            this.currentY = 0;
            var newHeight = 0d;
            this.newScrollY = 0;
            // Child margins already hold positions, so a fresh template instance supplies the
            // per-tile margins, while each child's rendered Width and Height give the tile size.
            var testItem = this.ItemTemplate.CreateContent() as View;
            foreach (View child in this.layout.Children)
            {
                var totalWidth = child.Width + testItem.Margin.Left + testItem.Margin.Right;
                var totalHeight = child.Height + testItem.Margin.Top + testItem.Margin.Bottom;
                // The first child whose old top lies below the current scroll offset by at most
                // one tile height marks the row being viewed; its new row top becomes the scroll
                // target.
                var scrollDiff = child.Margin.Top - this.scrollView.ScrollY;
                if (scrollDiff > 0 && scrollDiff <= totalHeight && this.newScrollY == 0)
                {
                    this.newScrollY = this.currentY;
                }

                child.Margin = new Thickness(currentX + testItem.Margin.Left, currentY + testItem.Margin.Top, 0, 0);
                this.currentX += totalWidth;
                // Same look-ahead wrap as AddItem, applied with the current Width.
                if (this.currentX + totalWidth > this.Width)
                {
                    this.currentX = 0;
                    this.currentY += totalHeight;
                }

                if (this.currentX > 0)
                {
                    newHeight = this.currentY + totalHeight;
                }
                else
                {
                    newHeight = this.currentY;
                }
            }

            this.layout.HeightRequest = newHeight;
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
        /// Creates the view for one item, places it at the cursor and moves the cursor on. Example:
        /// WidthRequest 100 with left and right margins 5 gives a tile width of 110; at Width 350
        /// the cursor moves to 110 and 220 without wrapping, and after the third tile 330 + 110
        /// exceeds 350, so it wraps, giving three tiles per row.
        /// </summary>
        private void AddItem(object item)
        {
            var templateContent = this.ItemTemplate.CreateContent() as View;
            templateContent.BindingContext = item;
            var totalWidth = templateContent.WidthRequest + templateContent.Margin.Left + templateContent.Margin.Right;
            var totalHeight = templateContent.HeightRequest + templateContent.Margin.Top + templateContent.Margin.Bottom;

            // The AbsoluteLayout position is encoded in the left and top margin; right and bottom
            // margins are dropped.
            templateContent.Margin = new Thickness(currentX + templateContent.Margin.Left, currentY + templateContent.Margin.Top, 0, 0);
            this.layout.Children.Add(templateContent);

            this.currentX += totalWidth;
            // Looks ahead: wraps when a further tile of this size would not fit in the row.
            if (this.currentX + totalWidth > this.Width)
            {
                this.currentX = 0;
                this.currentY += totalHeight;
            }
            
            // A partly filled row still needs its height; after a wrap currentY already sits below
            // the last full row.
            if (this.currentX > 0)
            {
                this.layout.HeightRequest = this.currentY + totalHeight;
            }
            else
            {
                this.layout.HeightRequest = this.currentY;
            }
        }

        private async void FillView()
        {
            var lockKey = "RepeaterViewLargeData_FillView_" + this.instanceId;
            // The key is unique per instance, so only one fill loop runs at a time for each
            // view. Scroll events that arrive during a running loop are dropped.
            if (BueffelnHelper.GetService<ILockHandler>(true).GetLock(lockKey))
            {
                try
                {
                    if (this.Width > 0)
                    {
                        // ItemsSource is enumerated again through Cast on every pass; the first
                        // eleven items are added regardless of scroll position, and after that the
                        // check uses the HeightRequest that AddItem sets.
                        while (this.ItemsSource != null && this.lastItemIndex + 1 < this.ItemsSource.Cast<object>().Count() && (this.lastItemIndex < 10 || this.layout.HeightRequest - (this.scrollView.ScrollY + this.scrollView.Height) < 2 * this.scrollView.Height))
                        {
                            this.lastItemIndex++;
                            var dataItem = this.ItemsSource.Cast<object>().ElementAt(this.lastItemIndex);
                            // LoadDataCommand gets each item before its view is created.
                            this.LoadDataCommand.Execute(dataItem);
                            // The view is built on the main thread; this loop only advances the
                            // index.
                            Device.BeginInvokeOnMainThread(() => { this.AddItem(dataItem); });

                            // The pause lets queued AddItem calls and layout run between items.
                            await Task.Delay(25);
                        }
                    }
                }
                finally
                {
                    BueffelnHelper.GetService<ILockHandler>(true).ReleaseLock(lockKey);
                }
            }
        }

        private static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var sender = (RepeaterViewLargeData)bindable;
            // Clears the tiles and the cursor for the new source; with no width yet, the first
            // Width change starts the fill instead.
            sender.Reset();
            if (sender.Width > 0)
            {
                sender.FillView();
            }
        }
    }
}

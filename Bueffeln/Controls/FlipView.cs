/*
 * Shows a horizontal pager: pages in Views sit side by side through TranslationX, a pan gesture
 * drags them, and a background image moves in parallax by a fraction of each step. ViewIndex is
 * the single entry for page changes; its change handler slides every page so the target lands at
 * 0, moves the background and updates the dot indicator. OnSizeAllocated resets sizes and offsets
 * from the current index, so layout has to happen after pages exist and BackgroundImageSourceSize
 * is set. Adding to Views is what puts a page into Children and into the dot count.
 */
using Bueffeln.Connectoren;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class FlipView : AbsoluteLayout
    {
        /// <summary>
        /// Image that will be drawn
        /// </summary>
        Image backgImage;

        /// <summary>
        /// Background offset that centres the current page's slice of the scaled image; set in
        /// OnSizeAllocated.
        /// </summary>
        double startTranslationX;
        /// <summary>
        /// First page's TranslationX when the pan started; TotalX is cumulative, so it is added to
        /// this saved value rather than to the live translation.
        /// </summary>
        double xStart;
        /// <summary>
        /// Lets Running updates move pages only after a Started event has recorded xStart.
        /// </summary>
        bool isPanStarted = false;
        FlipViewIndicator indicator;

        /// <summary>
        /// Page index plus whether the switch to it should animate; pan release and Next pass true
        /// to get a 250 ms slide, while the default value is false.
        /// </summary>
        public struct FlipViewIndex
        {
            public FlipViewIndex(int value, bool animateChange = false)
            {
                Value = value;
                AnimateChange = animateChange;
            }

            public int Value { get; }

            public bool AnimateChange { get; }
        }

        /// <summary>
        /// Row of dots, one per page, with the current page filled; it is rebuilt whenever
        /// ViewsCount, ViewIndex or Height changes.
        /// </summary>
        public class FlipViewIndicator : XamarinCanvasView
        {
            public FlipViewIndicator()
            {
                this.PropertyChanged += FlipViewIndicator_PropertyChanged;
            }

            private void FlipViewIndicator_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Height is watched because the vertical centre of the dots depends on it.
                if (e.PropertyName == nameof(this.Height))
                {
                    DrawCircles();
                }
            }

            public static readonly BindableProperty ViewsCountProperty = BindableProperty.Create(propertyName: nameof(ViewsCount), returnType: typeof(int), declaringType: typeof(FlipViewIndicator), defaultValue: 0, defaultBindingMode: BindingMode.OneWay, propertyChanged: ViewsCountChanged);
            private static void ViewsCountChanged(BindableObject bindable, object oldValue, object newValue)
            {
                (bindable as FlipViewIndicator).DrawCircles();
            }

            public int ViewsCount
            {
                get => (int)GetValue(ViewsCountProperty);
                set => SetValue(ViewsCountProperty, value);
            }


            public static readonly BindableProperty ViewIndexProperty = BindableProperty.Create(propertyName: nameof(ViewIndex), returnType: typeof(int), declaringType: typeof(FlipViewIndicator), defaultValue: 0, defaultBindingMode: BindingMode.OneWay, propertyChanged: ViewIndexChanged);
            private static void ViewIndexChanged(BindableObject bindable, object oldValue, object newValue)
            {
                (bindable as FlipViewIndicator).DrawCircles();
            }

            public int ViewIndex
            {
                get => (int)GetValue(ViewIndexProperty);
                set => SetValue(ViewIndexProperty, value);
            }

            /// <summary>
            /// Rebuilds all dots from scratch: 12-unit circles spaced 25 apart. With 3 pages they
            /// start at x 0, 25 and 50, and WidthRequest becomes 50 + 12 = 62, so the parent can
            /// centre the row. With ViewsCount 0 no circle is added and WidthRequest is left
            /// unchanged.
            /// </summary>
            void DrawCircles()
            {
                CanvasElements.Clear();
                int circleHeight = 12;
                // Centres the circles vertically; for Height 50 this gives y = 25 - 6 = 19.
                double y = this.Height / 2 - (circleHeight / 2);
                var margin = 25;

                this.AllowRedraw = false;
                for (int i = 0; i < this.ViewsCount; i++)
                {
                    var area = new Rectangle(i * margin, y, circleHeight, circleHeight);

                    var circle = new CircleElement(this)
                    {
                        StrokeThickness = 2,
                        DrawingArea = () => area,
                        CanvasDrawMode = i == this.ViewIndex ? CanvasDrawMode.Fill : CanvasDrawMode.Stroke,
                        StrokeColor = Color.White,
                        FillColor = Color.White
                    };

                    CanvasElements.Add(circle);

                    // Check on last element
                    if (i + 1 == this.ViewsCount)
                    {
                        // Adjust width
                        this.WidthRequest = area.X + area.Width;
                    }
                }
                this.AllowRedraw = true;
                this.ThrowRedrawEvent();
            }
        }

        /// <summary>
        /// Children are added in this order: the background image, then the indicator. Pages are
        /// appended later, so they lie above both. Their height is shortened by the indicator's
        /// height so the dots stay visible below them.
        /// </summary>
        public FlipView()
        {
            this.Views = new ObservableCollection<View>();
            // Subscribe to event
            this.Views.CollectionChanged += Views_CollectionChanged;
            backgImage = new Image();
            this.Children.Add(backgImage);

            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += Pan_PanUpdated;

            this.GestureRecognizers.Add(panGesture);

            // Indicator
            indicator = new FlipViewIndicator()
            {
                HeightRequest = 50
            };

            // DrawCircles changes WidthRequest, so the indicator is re-centred whenever its size
            // changes.
            indicator.SizeChanged += Indicator_SizeChanged;
            this.Children.Add(indicator);
        }

        private void Indicator_SizeChanged(object sender, EventArgs e)
        {
            SetPositionIndicator();
        }

        public static readonly BindableProperty BackgroundImageProperty = BindableProperty.Create("BackgroundImage", typeof(ImageSource), typeof(FlipView), null, BindingMode.TwoWay, null, ImageChanged);
        private static void ImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // If background changed
            var flipview = bindable as FlipView;
            flipview.backgImage.Source = flipview.BackgroundImage;
        }
        public ImageSource BackgroundImage
        {
            get => (ImageSource)GetValue(BackgroundImageProperty);
            set => SetValue(BackgroundImageProperty, value);
        }

        /// <summary>
        /// Pages of the pager; the constructor creates this collection and attaches
        /// Views_CollectionChanged to it.
        /// </summary>
        public static readonly BindableProperty ViewsProperty = BindableProperty.Create("Views", typeof(ObservableCollection<View>), typeof(FlipView), null, BindingMode.TwoWay);
        public ObservableCollection<Xamarin.Forms.View> Views
        {
            get => (ObservableCollection<View>)GetValue(ViewsProperty);
            set => SetValue(ViewsProperty, value);
        }

        /// <summary>
        /// Gap between neighbouring pages; it enters page positions, the pan limit and the
        /// background ratio.
        /// </summary>
        public static readonly BindableProperty ViewSpacingProperty = BindableProperty.Create("ViewSpacing", typeof(int), typeof(FlipView), 0, BindingMode.OneWay);
        public int ViewSpacing
        {
            get => (int)GetValue(ViewSpacingProperty);
            set => SetValue(ViewSpacingProperty, value);
        }

        public static readonly BindableProperty ViewIndexProperty = BindableProperty.Create("ViewIndex", typeof(FlipViewIndex), typeof(FlipView), new FlipViewIndex(0, false),
            BindingMode.OneWay, propertyChanged: ViewIndexChanged);

        /// <summary>
        /// Moves the pages so that the new index ends at TranslationX 0, using that page's current
        /// offset, which may already be changed by a pan. Does nothing to the pages while Views is
        /// empty, but still forwards the index to the dots.
        /// </summary>
        private static void ViewIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ctrl = (bindable as FlipView);
            var newfilp = (FlipViewIndex)newValue;

            // The last page fills the full height (see OnSizeAllocated), so the dots are hidden
            // there.
            if (newfilp.Value >= ctrl.Views.Count - 1)
            {
                // Hide indicator on last item
                ctrl.indicator.IsVisible = false;
            }

            var oldFlip = (FlipViewIndex)oldValue;
            if (ctrl.Views.Count > 0)
            {
                double deltaX = 0;
                // Example with width 400 and spacing 0: going from 0 to 1, page 1 sits at 400, so
                // deltaX = -400 and every page moves left by 400. Going back, the target sits at a
                // negative offset and its magnitude moves everything right. With an equal index,
                // deltaX stays 0.
                if (newfilp.Value < oldFlip.Value)
                    deltaX = Math.Abs(ctrl.Views[newfilp.Value].TranslationX);
                else if (newfilp.Value > oldFlip.Value)
                    deltaX = -ctrl.Views[newfilp.Value].TranslationX;

                ctrl.SetTranslationDeltaX(deltaX, newfilp.AnimateChange);
            }

            // Keeps the filled dot in step with the page.
            ctrl.indicator.ViewIndex = newfilp.Value;
        }
        public FlipViewIndex ViewIndex
        {
            get => (FlipViewIndex)GetValue(ViewIndexProperty);
            set => SetValue(ViewIndexProperty, value);
        }


        /// <summary>
        /// Pixel size of the background picture; OnSizeAllocated uses its width and height as the
        /// aspect ratio.
        /// </summary>
        public static readonly BindableProperty BackgroundImageSizeProperty = BindableProperty.Create(propertyName: nameof(BackgroundImageSourceSize), typeof(Size), typeof(FlipView), default(Size), BindingMode.OneWay);
        public Size BackgroundImageSourceSize
        {
            get => (Size)GetValue(BackgroundImageSizeProperty);
            set => SetValue(BackgroundImageSizeProperty, value);
        }

        /// <summary>
        /// Removed pages leave Children and lower the dot count by one each. For an addition, the
        /// first new item is added as a child and the count rises by one.
        /// </summary>
        private void Views_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (View oldView in e.OldItems)
                {
                    this.Children.Remove(oldView);
                    indicator.ViewsCount--;
                }
            }

            if (e.NewItems == null || e.NewItems.Count == 0)
                return;

            var newView = e.NewItems[0] as View;

            this.Children.Add(newView);

            // Inc count for indicator
            indicator.ViewsCount++;
        }

        /// <summary>
        /// Drag handling: the first page's position follows the finger within limits, and on
        /// release the index moves by one page or the pages snap back.
        /// </summary>
        private void Pan_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Panning is disabled on the last page and beyond.
            if (this.ViewIndex.Value >= this.Views.Count - 1)
                return;

            if (e.StatusType == GestureStatus.Started)
            {
                isPanStarted = true;
                this.xStart = this.Views.First().TranslationX;
            }
            else if (e.StatusType == GestureStatus.Running)
            {
                if (isPanStarted)
                {
                    var val = this.xStart + e.TotalX;
                    // Leftmost allowed position of the first page. With 3 pages 400 wide and
                    // spacing 10, this is -(800 + 20) = -820, which shows the last page.
                    double from = -(this.Views.Last().Width * (this.Views.Count - 1) + this.ViewSpacing * (this.Views.Count - 1));


                    val = CheckRange(val, from, 0);
                    // Converts the clamped target into a step relative to the current position,
                    // because SetTranslationDeltaX moves by a delta and not to an absolute value.
                    var delta = val - this.Views.First().TranslationX;

                    SetTranslationDeltaX(delta);
                }
            }
            else if (e.StatusType == GestureStatus.Completed)
            {
                isPanStarted = false;
                // A release more than 50 units right of the rest position goes back one page, if
                // there is one.
                if (this.Views[ViewIndex.Value].TranslationX > 50)
                {
                    if (ViewIndex.Value > 0)
                    {
                        ViewIndex = new FlipViewIndex(ViewIndex.Value - 1, true);
                    }
                }
                else
                if (this.Views[ViewIndex.Value].TranslationX < -50)
                {
                    if (ViewIndex.Value + 1 < this.Views.Count)
                    {
                        ViewIndex = new FlipViewIndex(ViewIndex.Value + 1, true);
                    }
                }
                else
                {
                    // Small drags snap the current page back to 0 with animation.
                    SetTranslationDeltaX(-this.Views[ViewIndex.Value].TranslationX, true);
                }
            }
        }

        DateTime lastTranslationChange;

        /// <summary>
        /// Moves pages and background together by the same delta. When animated, it waits for all
        /// 250 ms slides before stamping lastTranslationChange.
        /// </summary>
        private async void SetTranslationDeltaX(double deltaX, bool animate = false)
        {
            var tasks = this.SetViewsTranslationX(deltaX, animate);
            tasks.Add(this.SetBackgroundImageTranslationX(deltaX, animate));

            await Task.WhenAll(tasks);

            lastTranslationChange = DateTime.Now;
        }

        /// <summary>
        /// Maps page movement onto the background. The full scroll range of the pages corresponds
        /// to (count-1)/count of the scaled image width. Example with 3 pages 400 wide, spacing 10,
        /// and the image 300 wide at scale 3: imageWidth 900, wDelta 600, contentWidth 820. A page
        /// step of -410 moves the image by -410 / 820 * 600 = -300.
        /// </summary>
        private Task<bool> SetBackgroundImageTranslationX(double deltaX, bool animate = false)
        {
            // One platform variant scales the step by the image's Scale; the others use it
            // unchanged.
            deltaX = BueffelnHelper.OnPlatform(deltaX, deltaX, deltaX * backgImage.Scale);

            var imageWidth = backgImage.Width * backgImage.Scale;

            var contentWidth = this.Views.Last().Width * (this.Views.Count - 1) + this.ViewSpacing * (this.Views.Count - 1);

            var wDelta = imageWidth / this.Views.Count * (this.Views.Count - 1);
            
            var x = deltaX / Math.Abs(contentWidth) * wDelta;

            if (animate)
            {
                return backgImage.TranslateTo(backgImage.TranslationX + x, backgImage.TranslationY, 250);
            }
            backgImage.TranslationX += x;
            return Task.FromResult(true);
        }
        /// <summary>
        /// Without animation each page's TranslationX is changed at once and the returned list is
        /// empty. With animation one TranslateTo task per page is returned.
        /// </summary>
        private List<Task<bool>> SetViewsTranslationX(double deltaX, bool animate = false)
        {
            var tasks = new List<Task<bool>>();

            foreach (var element in this.Views)
            {
                if (animate)
                {
                    tasks.Add(element.TranslateTo(element.TranslationX + deltaX, element.TranslationY, 250));
                }
                else
                {
                    element.TranslationX += deltaX;
                }
            }
            return tasks;
        }

        /// <summary>
        /// Lays everything out for the current index. This runs only for positive sizes and when at
        /// least one page exists.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width > 0 && height > 0 && this.Views.Count > 0)
            {
                this.backgImage.HeightRequest = height;

                // Height the picture would have when fitted to the width, based on the source
                // aspect ratio.
                double wContent = width / BackgroundImageSourceSize.Width * BackgroundImageSourceSize.Height;



                bool isPortrait = width < height;

                // In portrait the image is scaled up until it fills the height; in landscape the
                // scale equals the page count.
                this.backgImage.Scale = isPortrait ? height / wContent : this.Views.Count;

                var imageWidth = this.backgImage.Width * this.backgImage.Scale;

                var wDelta = imageWidth / this.Views.Count;

                // Centres the slice for the current page. With imageWidth 900 and 3 pages, wDelta
                // is 300, and index 0, 1 and 2 give 300, 0 and -300.
                startTranslationX = imageWidth / 2 - wDelta / 2 - wDelta * this.ViewIndex.Value;
                this.backgImage.TranslationX = BueffelnHelper.OnPlatform(startTranslationX, startTranslationX, startTranslationX * backgImage.Scale);

                int fillIndex = -1;
                foreach (var element in this.Views)
                {
                    fillIndex++;
                    // Every page but the last leaves room for the indicator at the bottom.
                    element.HeightRequest = height - (fillIndex == this.Views.Count - 1 ? 0 : this.indicator.Height);
                    element.WidthRequest = width;

                    var baseX = (width + this.ViewSpacing) * this.ViewIndex.Value;

                    // Places pages relative to the current one. With width 400, spacing 10 and
                    // index 1, they end at -410, 0 and 410.
                    element.TranslationX = (width + this.ViewSpacing) * fillIndex - baseX;
                }

                SetPositionIndicator();
            }
        }

        /// <summary>
        /// Called after layout and on indicator resize, since both sizes enter the position.
        /// </summary>
        private void SetPositionIndicator()
        {
            // Center bottom
            this.indicator.TranslationX = this.Width / 2 - indicator.Width / 2;
            this.indicator.TranslationY = this.Height - indicator.Height;
        }

        /// <summary>
        /// Limits val to the range from..to, so the first page can be dragged neither right of 0
        /// nor past the last page.
        /// </summary>
        private double CheckRange(double val, double from, double to)
        {
            if (val < from)
            {
                return from;
            }
            if (val > to)
            {
                return to;
            }
            return val;
        }

        /// <summary>
        /// Advances one page unless already on the last; autoflow decides whether the move
        /// animates.
        /// </summary>
        public void Next(bool autoflow = true)
        {
            if (this.ViewIndex.Value + 1 < this.Views.Count)
            {
                ViewIndex = new FlipViewIndex(this.ViewIndex.Value + 1, autoflow);
            }
        }
    }
}

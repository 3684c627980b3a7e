/*
 * Shows news items in a carousel bound to the News property, each drawn as a rounded frame with
 * the item's image and, in a 150-wide column, its text on a header-coloured panel. Setting News
 * adjusts looping, swiping, height and peek insets to the number of items. A timer loop moves the
 * carousel forward every seven seconds, but only while there are at least two items, no overlay is
 * open and no tap happened in the last seven seconds. Tapping the current item opens it in an
 * overlay, and tapping a neighbouring item makes it current instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bueffeln.Converter;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Webservice;
using Bueffeln.ViewModel;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    class NewsBox : ContentView
    {
        public static readonly BindableProperty NewsProperty = BindableProperty.Create("News", typeof(List<WebServiceNewsResult>), typeof(NewsBox), new List<WebServiceNewsResult>(), BindingMode.OneWay, null, NewsChanged, null, null, null);

        static void NewsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null list leaves the carousel unchanged; e.g. one item gives no loop, no swipe,
            // height 200 and no peek, and zero items collapse the height to 0.
            if (newValue != null)
            {
                var list = (List<WebServiceNewsResult>)newValue;
                NewsBox nb = bindable as NewsBox;
                nb.carousel.Loop = list.Count > 1;
                nb.carousel.IsSwipeEnabled = list.Count > 1;
                nb.carousel.HeightRequest = list.Count > 0 ? 200 : 0;
                nb.carousel.PeekAreaInsets = list.Count > 1 ? 25 : 0;
            }
        }

        public List<WebServiceNewsResult> News
        {
            get => (List<WebServiceNewsResult>)GetValue(NewsProperty);
            set => SetValue(NewsProperty, value);
        }

        private CarouselView carousel;

        /// <summary>
        /// Time of the last tap; starting at MinValue means the first auto-advance is never held
        /// back.
        /// </summary>
        private DateTime lastTap = DateTime.MinValue;

        public NewsBox()
        {
            // These starting values suit two or more items; NewsChanged replaces them when News is
            // set.
            carousel = new CarouselView { Loop = true, IsSwipeEnabled = true, HeightRequest = 200, PeekAreaInsets = 25 };

            carousel.ItemTemplate = new DataTemplate(CreateNews);

            carousel.SetBinding(ItemsView.ItemsSourceProperty, new Binding(nameof(News), source: this));
            Content = carousel;

            // The token is checked again after every delay, so once the timer is cancelled no
            // further move is made.
            MainPageViewModel.StartTimer(async token =>
            {
                while (!token.IsCancellationRequested)
                {
                    await Task.Delay(TimeSpan.FromSeconds(7));
                    if (!token.IsCancellationRequested && News != null && News.Count > 1)
                    {
                        if (!OverlayHelper.IsOverlayOpen.Invoke())
                        {
                            // Waits out seven seconds after the user's last tap before
                            // auto-advancing again.
                            if (lastTap < DateTime.Now.AddSeconds(-7))
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // Wraps around to the start, e.g. with 3 items position 2
                                    // becomes 0; the UI change is marshalled to the main thread.
                                    carousel.Position = (carousel.Position + 1) % News.Count;
                                });
                            }
                        }
                    }
                }
            });

            // Local function used as the item template factory; it captures lastTap and carousel
            // from the instance.
            object CreateNews()
            {
                Frame fr = new Frame() { CornerRadius = 20, HasShadow = false, Margin = new Thickness(8, 0), Padding = 0 };
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) =>
                {
                    lastTap = DateTime.Now;
                    // The tapped item is read from the frame's binding context, which the carousel
                    // sets for each templated item.
                    var item = (WebServiceNewsResult)((Frame)s).BindingContext;

                    // A reference comparison decides whether the tap hit the centred item or a
                    // neighbour.
                    if (item == carousel.CurrentItem)
                    {
                        OverlayHelper.ShowNewsBox(item.Datum.ToFormattedString("dd.MM.yyyy"), item.Text, item.Link, null, false, false);
                    }
                    else
                    {
                        carousel.CurrentItem = item;
                    }
                };
                fr.GestureRecognizers.Add(tap);

                var image = new BueffelnImage { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Aspect = Aspect.AspectFill };
                image.SetBinding(Image.SourceProperty, "Image", converter: new ByteArrayToImageSourceConverter());

                var content = new Grid
                {
                    Padding = new Thickness(0),
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = 150 },
                    },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Star }
                    },
                };
                content.AddChild(image, 0, 0, 1, 2);

                var header = new Grid { BackgroundColor = BueffelnHelper.GetStyle().HeaderColor };
                content.Children.Add(header, 1, 0);

                var label = new Label { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, FontSize = Fonts.DefaultFontSize, HorizontalTextAlignment = TextAlignment.Start, TextColor = BueffelnHelper.GetStyle().DefaultBackgroundColor, Margin = 8 };
                // Text comes from the item's Text, while the image binds the item's Image bytes
                // through a converter.
                label.SetBinding(Label.TextProperty, new Binding(nameof(WebServiceNewsResult.Text)));
                header.Children.Add(label);

                fr.Content = content;

                // The frame is wrapped in a plain grid, and that grid is what the template
                // returns.
                var cont = new Grid() { };
                cont.Children.Add(fr);

                return cont;
            }
        }
    }
}

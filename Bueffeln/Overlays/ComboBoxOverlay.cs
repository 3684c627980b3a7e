/*
 * Shows a centered, rounded card with a title, an optional image and a tappable list of entries,
 * and reports the chosen entry through a callback. SetData stores the title, text, items, callback
 * and image flag in static fields, and the constructor reads them. SetData therefore has to run
 * before each new instance is built. Each list row comes from a template that binds a label to the
 * item's Text. Tapping a row briefly shows a green highlight, hides the overlay and passes that
 * row's label text to the stored callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bueffeln.Controls;
using Bueffeln.Dtos.Gui;
using Xamarin.Forms;

namespace Bueffeln.Overlays
{
    public class ComboBoxOverlay : OverlayBase
    {
        private Grid contentGrid;

        /// <summary>
        /// These values are static, so every instance shares them, and the last SetData call
        /// decides what later instances show.
        /// </summary>
        private static string title;
        private static string text;
        private static bool showBueffelImage;

        private static List<ComboBoxOverlayItem> data;
        private static Action<string> itemSelectedAction;

        private BueffelnImage talvoraImage;
        private StackLayout itemsList;

        /// <summary>
        /// Title, flag and items are copied into controls only when an overlay is constructed.
        /// itemSelectedAction is read at tap time, so a later SetData call also changes which
        /// callback an already-built overlay invokes.
        /// </summary>
        public static void SetData(string title, string text, List<ComboBoxOverlayItem> data, Action<string> itemSelectedAction, bool showBueffelImage = true)
        {
            ComboBoxOverlay.title = title;
            ComboBoxOverlay.text = text;
            ComboBoxOverlay.showBueffelImage = showBueffelImage;

            ComboBoxOverlay.data = data;
            ComboBoxOverlay.itemSelectedAction = itemSelectedAction;
        }

        public ComboBoxOverlay()
        {
            BackgroundColor = BueffelnHelper.GetStyle().OverlayBackgroundColor;

            // Four rows: a fixed 50-unit title row, a star row for the optional image, an auto row
            // for the items list and a 12-unit bottom spacer. There is one star column.
            contentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50) }, //Title
                    new RowDefinition { Height = GridLength.Star }, //Optional Image
                    new RowDefinition { Height = GridLength.Auto }, //Items List
                    new RowDefinition { Height = new GridLength(12) }, //Space
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                }
            };

            // Tail truncation keeps a long title on one line inside the fixed 50-unit row.
            contentGrid.Children.Add(new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Fonts.TitleFontSize,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = title,
                LineBreakMode = LineBreakMode.TailTruncation,
            }, 0, 0);

            // The image is added from row 0 with the extra argument 4 and aligned to the top end
            // with a right margin of 25. The items list is added later, so it is drawn above the
            // image where the two overlap.
            if (showBueffelImage)
            {
                talvoraImage = new BueffelnImage
                {
                    Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("bueffel_textbox.png"),
                    WidthRequest = 185,
                    HeightRequest = 174,
                    Margin = new Thickness(0, 0, 25, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End
                };
                contentGrid.AddChild(talvoraImage, 0, 0, 4);
            }

            var dataTemplate = new DataTemplate(() =>
            {
                // The highlight grid, the text label and the separator all sit in this single auto
                // row, so they overlap. The hidden highlight forms the backdrop behind the label.
                Grid layout = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                var gridHighlight = new Grid
                {
                    BackgroundColor = BueffelnHelper.GetStyle().LightGreen,
                    Margin = new Thickness(7, 7, 7, 0),
                    IsVisible = false,
                };
                layout.Children.Add(gridHighlight);

                // Inside the template, text refers to this label, not to the static field of the
                // same name. The tap handler reads the label's bound text.
                var text = new Label()
                {
                    FontSize = Fonts.DefaultFontSize,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    MinimumHeightRequest = 40,
                    Margin = new Thickness(10, 10, 10, 5)
                };
                text.SetBinding(Label.TextProperty, new Binding("Text"));
                layout.Children.Add(text);

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // The highlight is switched on via the main thread. The 200 ms wait lets it be
                // seen before the overlay is hidden. After that, the selected label text goes to
                // the callback, and a null callback is simply skipped.
                async void Handle_Tapped(object s, EventArgs e)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        gridHighlight.IsVisible = true;
                    });

                    await Task.Delay(200);

                    OverlayHelper.ThrowHideOverlayCalledEvent(null, null);
                    itemSelectedAction?.Invoke(text.Text);
                }
                tapGestureRecognizer.Tapped += Handle_Tapped;
                layout.GestureRecognizers.Add(tapGestureRecognizer);

                layout.Children.Add(new SeparatorLine(false, true) { Margin = new Thickness(20, 0) });

                return layout;
            });

            itemsList = new StackLayout();

            // The rows are built from the static list, and each item needs a Text property for the
            // label binding.
            BindableLayout.SetItemsSource(itemsList, data);
            BindableLayout.SetItemTemplate(itemsList, dataTemplate);

            contentGrid.Children.Add(itemsList, 0, 2);

            // Clipping to bounds makes the grid's content follow the 12-unit rounded corners. The
            // 20-unit margin keeps the card away from the screen edges.
            Frame layoutFrame = new Frame
            {
                Padding = 0,
                HasShadow = false,
                CornerRadius = 12,
                IsClippedToBounds = true,
                Margin = 20,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,

                Content = contentGrid
            };
            Content = layoutFrame;
        }
    }
}

/*
 * A full-width, 80-high banner grid at the top of its parent that slides in with a message and
 * hides again after a delay. While hidden it sits off-screen with a negative TranslationX and is
 * invisible, and every size change puts it back in that state. ShowToastAsync uses that negative
 * offset as its signal that no toast is showing.
 */
namespace Bueffeln.Controls
{
    using System;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class Toast : Grid
    {
        private Label text;

        public Toast()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Start;
            HeightRequest = 80;
            Background = BueffelnHelper.GetStyle().GreenButtonColor;
            text = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = BueffelnHelper.GetStyle().DefaultTextColorLight,
                FontSize = Fonts.DefaultFontSize
            };
            // On notched devices the text sits at the bottom with a 10-unit bottom margin;
            // otherwise it is centred vertically.
            if (DeviceInformationHandler.DeviceInformation.HasNotch)
            {
                text.VerticalOptions = LayoutOptions.End;
                text.Margin = new Thickness(10, 0, 10, 10);
            }
            else
            {
                text.VerticalOptions = LayoutOptions.Center;
                text.Margin = new Thickness(10, 0, 10, 0);
            }
            Children.Add(text);
            SizeChanged += Toast_SizeChanged;
        }

        private void Toast_SizeChanged(object sender, EventArgs e)
        {
            // The first two OnPlatform values move the grid one full width to the left and the
            // last uses -1; each is below zero, so ShowToastAsync treats the toast as hidden.
            TranslationX = BueffelnHelper.OnPlatform((double)-Width, (double)-Width, -1d);
            IsVisible = false;
        }

        public async Task ShowToastAsync(string text, int durationInSec = 1)
        {
            // If a toast is already showing (TranslationX is 0), the call returns at once and the
            // new text is dropped.
            if (TranslationX < 0d)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    TranslationX = 0d;
                    this.text.Text = text;
                    IsVisible = true;
                });
                // The caller's await lasts about durationInSec seconds, e.g. 1 by default; the
                // hide is then queued to the main thread.
                await Task.Run(async () =>
                {
                    await Task.Delay(TimeSpan.FromSeconds(durationInSec));
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        TranslationX = BueffelnHelper.OnPlatform(-Width, -Width, -1d);
                        IsVisible = false;
                    });
                });
            }
        }
    }
}

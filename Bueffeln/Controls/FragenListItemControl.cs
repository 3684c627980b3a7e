/*
 * Tile for one question: the upper row shows a locked icon, the question's picture or a play icon,
 * and the lower row shows the bound Text. Changes to Audio, Free or Bild rebuild both rows through
 * SetControls. Setting FrageId while Bild is null fills Bild and Audio from the database, which
 * triggers those rebuilds. A tap opens an info overlay when the item is not free, toggles sound
 * playback when it has audio, or otherwise opens the detail overlay for this FrageId.
 */
using Bueffeln;
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.Dtos.Database;
using System;
using Xamarin.Forms;


namespace Bueffeln.Controls
{
    public class FragenListItemControl : Grid
    {
        private static void AudioProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as FragenListItemControl).SetControls();
        }
        private static void FreeProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as FragenListItemControl).SetControls();
        }
        private static void BildProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as FragenListItemControl).SetControls();
        }

        /// <summary>
        /// True between starting a sound from this tile and either its completion callback or a
        /// second tap; the next tap reads it to decide between stop and play.
        /// </summary>
        private bool audioPlaying = false;

        /// <summary>
        /// Colour restored when playback stops or finishes; while sound plays the tile is
        /// LimeGreen.
        /// </summary>
        private Color DEFAULT_BACKGROUND = Color.LightGray;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string FrageId
        {
            get => (string)GetValue(FrageIdProperty);
            set => SetValue(FrageIdProperty, value);
        }

        public byte[] Audio
        {
            get => (byte[])GetValue(AudioProperty);
            set => SetValue(AudioProperty, value);
        }

        public bool Free
        {
            get => (bool)GetValue(FreeProperty);
            set => SetValue(FreeProperty, value);
        }

        public byte[] Bild
        {
            get => (byte[])GetValue(BildProperty);
            set => SetValue(BildProperty, value);
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(propertyName: nameof(Text), returnType: typeof(string), declaringType: typeof(FragenListItemControl), defaultValue: "", defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty FrageIdProperty = BindableProperty.Create(propertyName: nameof(FrageId), returnType: typeof(string), declaringType: typeof(FragenListItemControl), defaultValue: "", defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty AudioProperty = BindableProperty.Create(propertyName: nameof(Audio), returnType: typeof(byte[]), declaringType: typeof(FragenListItemControl), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: AudioProperty_Changed);
        public static readonly BindableProperty FreeProperty = BindableProperty.Create(propertyName: nameof(Free), returnType: typeof(bool), declaringType: typeof(FragenListItemControl), defaultValue: false, defaultBindingMode: BindingMode.OneWay, propertyChanged: FreeProperty_Changed);
        public static readonly BindableProperty BildProperty = BindableProperty.Create(propertyName: nameof(Bild), returnType: typeof(byte[]), declaringType: typeof(FragenListItemControl), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: BildProperty_Changed);

        /// <summary>
        /// SetControls runs here with the default values (Free false), so a new tile first shows
        /// the locked icon until bindings change Free or the media.
        /// </summary>
        public FragenListItemControl()
        {
            this.WidthRequest = 150;
            this.HeightRequest = 180;
            this.Margin = 5;
            this.BackgroundColor = DEFAULT_BACKGROUND;

            this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            this.RowSpacing = 0;

            this.SetControls();

            var tap = new TapGestureRecognizer();
            tap.Tapped += Tap_Tapped;
            this.GestureRecognizers.Add(tap);
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only the FrageId change triggers the lookup, and only when no picture was bound.
            // Setting Bild and then Audio rebuilds the controls once for each value that actually
            // changed.
            if (propertyName == nameof(this.FrageId) && this.Bild == null)
            {
                // Lade die Frage aus der DB, wenn kein Bild angegeben wurde
                var frageListItem = BueffelnHelper.GetService<IQueryAccess>().GetFragenListItem(FrageId);

                if (frageListItem != null)
                {
                    this.Bild = frageListItem.Bild;
                    this.Audio = frageListItem.Audio;
                }
            }
        }

        /// <summary>
        /// Tap order: locked items always go to the info overlay. Free items with audio toggle
        /// playback. Free items without audio hand this FrageId to FrageDetailViewConnector before
        /// the detail overlay is requested.
        /// </summary>
        private void Tap_Tapped(object sender, EventArgs e)
        {
            if (Free == false)
            {
                OverlayHelper.ThrowShowOverlayCalledEvent("ThemaInfoOverlay");
            }
            else
            {
                if (Audio != null)
                {
                    // A second tap while playing stops the sound and resets the colour itself, and
                    // returns before starting playback again.
                    if (this.audioPlaying)
                    {
                        BueffelnHelper.GetService<ISoundHandler>().StopSound();
                        this.BackgroundColor = DEFAULT_BACKGROUND;
                        this.audioPlaying = false;
                        return;
                    }

                    // The completion callback returns the tile to its default colour and clears
                    // the playing flag, so the next tap starts playback again.
                    BueffelnHelper.GetService<ISoundHandler>().PlaySound(Audio, () =>
                    {
                            // Farbe ggf. wieder aus
                            this.BackgroundColor = DEFAULT_BACKGROUND;
                        this.audioPlaying = false;
                    });
                    this.BackgroundColor = Color.LimeGreen;
                    this.audioPlaying = true;
                }
                else
                {
                    FrageDetailViewConnector.FrageId = this.FrageId;
                    OverlayHelper.ThrowShowOverlayCalledEvent("FrageDetailView");
                }
            }
        }

        /// <summary>
        /// Clears and rebuilds both rows. Row 0 gets the locked icon when Free is false. A free
        /// item gets its picture scaled to 140x90 when Bild is set, otherwise the play icon when
        /// Audio is set, otherwise nothing. Row 1 always gets the label.
        /// </summary>
        private void SetControls()
        {
            this.Children.Clear();
            var defaultLbl = new Label
            {
                Margin = new Thickness(5, 0, 5, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Fonts.DefaultFontSize,
            };
            // Bound to this tile's Text, so later Text changes reach the label without a rebuild.
            defaultLbl.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

            if (Device.RuntimePlatform == Device.iOS)
            {
                defaultLbl.FontFamily = BueffelnHelper.GetService<IConfigurationHandler>().GetFontName();
            }

            if (Free == false)
            {
                var image = new BueffelnImage()
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 90,
                    Margin = new Thickness(2, 10, 2, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Menu.btn_warenkorb.png").ToImageSource(),
                };
                this.Children.Add(image, 0, 0);
            }
            else
            {
                if (Bild != null)
                {
                    var image = new BueffelnImage()
                    {
                        Aspect = Aspect.AspectFit,
                        HeightRequest = 90,
                        WidthRequest = 140,
                        Margin = new Thickness(2, 10, 2, 0),
                        HorizontalOptions = LayoutOptions.Center,
                        Source = BueffelnHelper.GetService<IDrawingHandler>().ScaleToArea(Bild, 140, 90).ToImageSource(),
                    };
                    this.Children.Add(image, 0, 0);
                }
                else
                if (Audio != null)
                {
                    var image = new BueffelnImage()
                    {
                        Aspect = Aspect.AspectFit,
                        HeightRequest = 90,
                        Margin = new Thickness(2, 10, 2, 0),
                        HorizontalOptions = LayoutOptions.Center,
                        Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Frage.icn_play_sound.png").ToImageSource(),
                    };
                    this.Children.Add(image, 0, 0);
                }
            }

            this.Children.Add(defaultLbl, 0, 1);
        }
    }
}

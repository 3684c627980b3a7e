/*
 * Builds a topic row whose child views read this element's bindable properties through bindings
 * with the element itself as source. Setting Text, Icon, IsAktiv or the frame colours therefore
 * changes the row with no further code. The two tap handlers only forward to the commands.
 * IsExpanded is the one property with a callback, which fills or empties the info area under the
 * frame.
 */
using System.Windows.Input;
using Bueffeln.ViewModel;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// One topic of "Meine Gebiete": icon and name in a frame, with the bookmark ribbon of
    /// BookmarkView on the right, full while the topic is one of the user's areas (IsAktiv). A tap
    /// on the frame runs TapCommand, a tap on the ribbon TapBookmarkCommand, both with the row's
    /// item. The expanded row is the active topic; the frame colours show it, and the topic's
    /// ThemaInfoView (with its learn button) opens below the frame, as in ThemenAuswahlElement.
    /// </summary>
    public class MeineGebieteElement : Grid
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MeineGebieteElement), string.Empty);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(MeineGebieteElement), null);
        public static readonly BindableProperty IsAktivProperty = BindableProperty.Create(nameof(IsAktiv), typeof(bool), typeof(MeineGebieteElement), false);
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(MeineGebieteElement), false, propertyChanged: IsExpandedProperty_Changed);
        public static readonly BindableProperty FrameBackgroundColorProperty = BindableProperty.Create(nameof(FrameBackgroundColor), typeof(Color), typeof(MeineGebieteElement), Color.Default);
        public static readonly BindableProperty FrameTextColorProperty = BindableProperty.Create(nameof(FrameTextColor), typeof(Color), typeof(MeineGebieteElement), Color.Default);
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(MeineGebieteElement), null);
        public static readonly BindableProperty TapBookmarkCommandProperty = BindableProperty.Create(nameof(TapBookmarkCommand), typeof(ICommand), typeof(MeineGebieteElement), null);

        private readonly ContentView infoContainer;

        public MeineGebieteElement()
        {
            ColumnSpacing = 5;
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The 40-unit right column holds the bookmark ribbon; the star column takes the frame.
            ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });

            // Inside the frame, a fixed 40-unit icon column sits left of the name, which takes the
            // remaining width.
            var grid = new Grid
            {
                ColumnSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 40 },
                    new ColumnDefinition { Width = GridLength.Star },
                }
            };

            var icon = new BueffelnImage { HeightRequest = 40 };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Icon), source: this));
            grid.Children.Add(icon, 0, 0);

            var label = new Label { VerticalOptions = LayoutOptions.Center, FontSize = Fonts.DefaultFontSize };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            // Name and frame colours both come from bindable properties, so whoever sets them
            // decides how the active row stands out.
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(FrameTextColor), source: this));
            grid.Children.Add(label, 1, 0);

            var frame = new Frame
            {
                Padding = new Thickness(10, 8),
                Margin = new Thickness(0, 4),
                HasShadow = false,
                CornerRadius = 8,
                Content = grid,
            };
            frame.SetBinding(BackgroundColorProperty, new Binding(nameof(FrameBackgroundColor), source: this));

            var tap = new TapGestureRecognizer();
            // BindingContext is the list item, so the command learns which topic was tapped; with
            // TapCommand null the tap does nothing.
            tap.Tapped += (s, e) => TapCommand?.Execute(BindingContext);
            frame.GestureRecognizers.Add(tap);
            Children.Add(frame, 0, 0);

            var bookmark = new BookmarkView { HeightRequest = 45, VerticalOptions = LayoutOptions.Start };
            // The ribbon shows as downloaded, that is full, exactly while IsAktiv is true.
            bookmark.SetBinding(BookmarkView.IsDownloadedProperty, new Binding(nameof(IsAktiv), source: this));
            // The ribbon tap also hands over BindingContext, so both commands receive the same
            // item.
            bookmark.OnBookMarkTapped = (s, e) => TapBookmarkCommand?.Execute(BindingContext);
            Children.Add(bookmark, 1, 0);

            // Starts empty, so a collapsed row shows only the frame and the ribbon.
            infoContainer = new ContentView();
            GridExtension.AddChild(this, infoContainer, 1, 0, 1, 2);
        }

        private static void IsExpandedProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var element = (MeineGebieteElement)bindable;
            // True loads a new ThemaInfoView for the topic each time, so BindingContext must
            // already be the ThemenCellContent; any other context passes a null ThemaId. False
            // sets Content to null and drops the view. A later change of BindingContext does not
            // reload a view that is already open.
            element.infoContainer.Content = (bool)newValue ? ThemenAuswahlElement.LoadThemaInfoView((element.BindingContext as ThemenCellContent)?.ThemaId) : null;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public bool IsAktiv
        {
            get => (bool)GetValue(IsAktivProperty);
            set => SetValue(IsAktivProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public Color FrameBackgroundColor
        {
            get => (Color)GetValue(FrameBackgroundColorProperty);
            set => SetValue(FrameBackgroundColorProperty, value);
        }

        public Color FrameTextColor
        {
            get => (Color)GetValue(FrameTextColorProperty);
            set => SetValue(FrameTextColorProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public ICommand TapBookmarkCommand
        {
            get => (ICommand)GetValue(TapBookmarkCommandProperty);
            set => SetValue(TapBookmarkCommandProperty, value);
        }
    }
}

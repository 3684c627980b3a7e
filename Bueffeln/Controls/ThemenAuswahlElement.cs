/*
 * Builds one selectable topic row: a rounded frame with icon, name and an optional full-version
 * label, all bound to this element's own bindable properties, with an empty container beneath it.
 * A tap on the frame hands the element itself to TapCommand. Setting IsExpanded to true fills the
 * container with an info view loaded for the current ThemaId. Setting it to false empties the
 * container again, so the info view exists only while the topic is open.
 */
using System.Windows.Input;
using Bueffeln.ViewModel;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// One topic of the topic catalogue: icon, name and the full-version mark in a frame. A tap
    /// runs TapCommand with this element. While IsExpanded the topic's ThemaInfoView opens below
    /// the frame, loaded for ThemaId.
    /// </summary>
    public class ThemenAuswahlElement : StackLayout
    {
        public static readonly BindableProperty ThemaIdProperty = BindableProperty.Create(nameof(ThemaId), typeof(string), typeof(ThemenAuswahlElement), null);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ThemenAuswahlElement), string.Empty);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(ThemenAuswahlElement), null);
        /// <summary>
        /// The change handler does all the expand work. A bindable property raises it only when the
        /// value really changes, so setting true twice loads the info view once.
        /// </summary>
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(ThemenAuswahlElement), false, propertyChanged: IsExpandedProperty_Changed);
        public static readonly BindableProperty IsVollversionProperty = BindableProperty.Create(nameof(IsVollversion), typeof(bool), typeof(ThemenAuswahlElement), false);
        public static readonly BindableProperty FrameBackgroundColorProperty = BindableProperty.Create(nameof(FrameBackgroundColor), typeof(Color), typeof(ThemenAuswahlElement), Color.Default);
        public static readonly BindableProperty FrameTextColorProperty = BindableProperty.Create(nameof(FrameTextColor), typeof(Color), typeof(ThemenAuswahlElement), Color.Default);
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(ThemenAuswahlElement), null);

        private readonly ContentView infoContainer;

        public ThemenAuswahlElement()
        {
            // No spacing, so the info view follows the frame directly after its 4-unit bottom
            // margin.
            Spacing = 0;

            var grid = new Grid
            {
                ColumnSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 40 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                }
            };

            // Height 40 matches the 40-wide first column, giving the icon a 40 by 40 slot.
            var icon = new BueffelnImage { HeightRequest = 40 };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Icon), source: this));
            grid.Children.Add(icon, 0, 0);

            var label = new Label { VerticalOptions = LayoutOptions.Center, FontSize = Fonts.DefaultFontSize };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            // The name and the full-version label both take FrameTextColor.
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(FrameTextColor), source: this));
            grid.Children.Add(label, 1, 0);

            var vollversionLabel = new Label
            {
                Text = BueffelnHelper.Translate("Vollversion"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize,
            };
            vollversionLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(FrameTextColor), source: this));
            // The translated label shows only while IsVollversion is true.
            vollversionLabel.SetBinding(IsVisibleProperty, new Binding(nameof(IsVollversion), source: this));
            grid.Children.Add(vollversionLabel, 2, 0);

            var frame = new Frame
            {
                Padding = new Thickness(10, 8),
                Margin = new Thickness(0, 4),
                HasShadow = false,
                CornerRadius = 8,
                Content = grid,
            };
            // The background is bound on the frame, not on this stack, so the info view below is
            // not coloured by it.
            frame.SetBinding(BackgroundColorProperty, new Binding(nameof(FrameBackgroundColor), source: this));

            var tap = new TapGestureRecognizer();
            // The recognizer sits on the frame only, so taps inside the opened info view do not
            // reach TapCommand. The element itself, not ThemaId, is the parameter, so the command
            // can read ThemaId or set IsExpanded on it; with no command a tap does nothing.
            tap.Tapped += (s, e) => TapCommand?.Execute(this);
            frame.GestureRecognizers.Add(tap);

            Children.Add(frame);

            // Stays empty until the topic opens.
            infoContainer = new ContentView();
            Children.Add(infoContainer);
        }

        /// <summary>
        /// A fresh info view each time the topic opens, so it always shows the current state.
        /// </summary>
        private static void IsExpandedProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var element = (ThemenAuswahlElement)bindable;
            // ThemaId is read at this moment, so changing ThemaId while the topic is open does not
            // reload the view. Closing sets Content to null and drops the old view, and the next
            // opening loads a fresh one.
            element.infoContainer.Content = (bool)newValue ? LoadThemaInfoView(element.ThemaId) : null;
        }

        /// <summary>The topic's info view (ThemaInfoView), loaded for that topic.</summary>
        internal static View LoadThemaInfoView(string themaId)
        {
            // The view is taken from the selector by the key nameof(ThemaInfoView).
            var infoView = ContentViewSelector.GetPluginViewByKey(nameof(ThemaInfoView));
            // If the view's BindingContext is not a ThemaInfoViewModel, the view is returned
            // without a topic set.
            if (infoView.BindingContext is ThemaInfoViewModel viewModel)
            {
                // Set before Init, so the id is in place when Init runs.
                viewModel.CurrentThemaId = themaId;
                viewModel.Init();
            }
            return infoView;
        }

        public string ThemaId
        {
            get => (string)GetValue(ThemaIdProperty);
            set => SetValue(ThemaIdProperty, value);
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

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public bool IsVollversion
        {
            get => (bool)GetValue(IsVollversionProperty);
            set => SetValue(IsVollversionProperty, value);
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
    }
}

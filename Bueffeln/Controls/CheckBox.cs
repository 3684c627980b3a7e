/*
 * Draws a 24 by 24 rounded frame holding a tick label and ties the tick's visibility to Checked. A
 * tap anywhere on the control flips Checked. The property callback then shows or hides the tick
 * and raises OnCheckedChanged, so setting Checked from code or a binding behaves like a tap.
 */
using System;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// A square box that shows a tick while Checked; a tap toggles it. Checked binds both ways,
    /// so the tick reaches the view model.
    /// </summary>
    public class CheckBox : ContentView
    {
        /// <summary>
        /// The callback runs only when the value actually changes, so setting Checked to its
        /// current value neither redraws nor raises OnCheckedChanged.
        /// </summary>
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay, propertyChanged: CheckedProperty_Changed);

        /// <summary>
        /// Raised after every change of Checked.
        /// </summary>
        public event EventHandler OnCheckedChanged;

        private readonly Label tick;

        public CheckBox()
        {
            // Starts hidden to match the default false of Checked, since the callback does not run
            // for the default value.
            tick = new Label
            {
                Text = "✓",
                IsVisible = false,
                FontSize = Fonts.DefaultFontSize,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = BueffelnHelper.GetStyle().DefaultTextColor,
            };

            var box = new Frame
            {
                Padding = 0,
                HasShadow = false,
                CornerRadius = 3,
                WidthRequest = 24,
                HeightRequest = 24,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BorderColor = BueffelnHelper.GetStyle().DefaultTextColor,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                Content = tick,
            };

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Checked = !Checked;
            GestureRecognizers.Add(tap);

            Content = box;
        }

        private static void CheckedProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var checkBox = (CheckBox)bindable;
            checkBox.tick.IsVisible = (bool)newValue;
            // Raised after the tick is updated, with the control as sender and no details;
            // handlers read Checked to get the new state.
            checkBox.OnCheckedChanged?.Invoke(checkBox, EventArgs.Empty);
        }

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }
    }
}

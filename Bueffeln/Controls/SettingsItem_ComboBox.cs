/*
 * Builds a settings row that shows a current choice and lets the user replace it through the
 * shared ComboBoxOverlay. A tap on the row turns ItemList into overlay items. It hands them, with
 * the Combobox_ title, text and image flag and a callback, to ComboBoxOverlay.SetData, then raises
 * the show event for that overlay. The callback writes the picked string into SelectedItem, which
 * the blue third-row label displays and a two-way binding carries back to the source.
 */
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos.Gui;
using Bueffeln.Overlays;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// A settings row with a choice: icon, title, description (or FormattedText) and the selected
    /// item. A tap opens the ComboBoxOverlay with ItemList; the tapped entry becomes SelectedItem.
    /// </summary>
    public class SettingsItem_ComboBox : Grid
    {
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(SettingsItem_ComboBox), null);
        public static readonly BindableProperty ItemListProperty = BindableProperty.Create(nameof(ItemList), typeof(IEnumerable<string>), typeof(SettingsItem_ComboBox), null);
        /// <summary>
        /// Two-way by default, so a choice made in the overlay reaches the bound view model.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(string), typeof(SettingsItem_ComboBox), null, BindingMode.TwoWay);

        private readonly Label textLabel;
        private readonly Label descriptionLabel;

        public SettingsItem_ComboBox()
        {
            Padding = new Thickness(15, 8);
            ColumnSpacing = 10;
            RowSpacing = 0;
            ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The third Auto row holds the selected item under title and description.
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var icon = new BueffelnImage { VerticalOptions = LayoutOptions.Center };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Icon), source: this));
            GridExtension.AddChild(this, icon, 0, 0, 3, 1);

            textLabel = new Label { FontSize = Fonts.DefaultFontSize, FontAttributes = FontAttributes.Bold };
            Children.Add(textLabel, 1, 0);

            descriptionLabel = new Label { FontSize = Fonts.SmallFontSize };
            Children.Add(descriptionLabel, 1, 1);

            var selectedLabel = new Label
            {
                FontSize = Fonts.DefaultFontSize,
                TextColor = BueffelnHelper.GetStyle().DefaultTextColorBlue,
                Margin = new Thickness(0, 5, 0, 0),
            };
            // Shows SelectedItem as it is; while it is null the label stays empty.
            selectedLabel.SetBinding(Label.TextProperty, new Binding(nameof(SelectedItem), source: this));
            Children.Add(selectedLabel, 1, 2);

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => ShowComboBox();
            GestureRecognizers.Add(tap);
        }

        private void ShowComboBox()
        {
            // A null ItemList becomes an empty list, so the overlay gets no entries instead of the
            // call failing; each string becomes one item with that text. The list is built anew on
            // every tap, so changes to ItemList show up on the next opening.
            var items = (ItemList ?? Enumerable.Empty<string>()).Select(item => new ComboBoxOverlayItem { Text = item }).ToList();
            // The lambda captures this row, so whatever string the overlay passes to it is written
            // into this row's SelectedItem.
            ComboBoxOverlay.SetData(Combobox_Title, Combobox_Text, items, selected => SelectedItem = selected, Combobox_ShowBueffelImage);
            // The data is set first, so it is in place before the show event for the overlay is
            // raised.
            OverlayHelper.ThrowShowOverlayCalledEvent(nameof(ComboBoxOverlay));
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public IEnumerable<string> ItemList
        {
            get => (IEnumerable<string>)GetValue(ItemListProperty);
            set => SetValue(ItemListProperty, value);
        }

        public string SelectedItem
        {
            get => (string)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public string Text
        {
            get => textLabel.Text;
            set => textLabel.Text = value;
        }

        public string Description
        {
            get => descriptionLabel.Text;
            set => descriptionLabel.Text = value;
        }

        /// <summary>
        /// Takes the place of Description when set.
        /// </summary>
        public FormattedString FormattedText
        {
            get => descriptionLabel.FormattedText;
            set => descriptionLabel.FormattedText = value;
        }

        /// <summary>
        /// Plain properties read at tap time, so a change after construction applies to the next
        /// opening; the image flag is true unless turned off.
        /// </summary>
        public string Combobox_Title { get; set; }

        public string Combobox_Text { get; set; }

        public bool Combobox_ShowBueffelImage { get; set; } = true;
    }
}

/*
 * Side-menu row built in code as a two-column grid whose child views bind to the cell's own
 * bindable properties, so setting a property on the cell updates them directly. Both icon images
 * share cell (0,0). By the opacity defaults, the unselected icon shows and the selected one is
 * hidden until a caller swaps the two opacities. ViewKey is stored only and feeds no child view.
 */
using Xamarin.Forms;

namespace Bueffeln.Menu
{
    /// <summary>
    /// One entry of the side menu: the icon in a 40-unit column and the name. The selected and the
    /// unselected icon lie on top of each other; their opacities decide which one shows. The
    /// caller adds the row definition.
    /// </summary>
    public class MenuItemCell : Grid
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItemCell), string.Empty);
        /// <summary>
        /// ViewKey defaults to null and no binding in this class reads it.
        /// </summary>
        public static readonly BindableProperty ViewKeyProperty = BindableProperty.Create(nameof(ViewKey), typeof(string), typeof(MenuItemCell), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(MenuItemCell), Color.Black);
        public static readonly BindableProperty SelectedIconProperty = BindableProperty.Create(nameof(SelectedIcon), typeof(ImageSource), typeof(MenuItemCell), null);
        public static readonly BindableProperty UnselectedIconProperty = BindableProperty.Create(nameof(UnselectedIcon), typeof(ImageSource), typeof(MenuItemCell), null);
        /// <summary>
        /// The defaults are written as 0.0 and 1.0 because Xamarin.Forms rejects a default whose
        /// type differs from the declared double, so an int literal here would throw when the type
        /// initializes.
        /// </summary>
        public static readonly BindableProperty SelectedIconOpacityProperty = BindableProperty.Create(nameof(SelectedIconOpacity), typeof(double), typeof(MenuItemCell), 0.0);
        public static readonly BindableProperty UnselectedIconOpacityProperty = BindableProperty.Create(nameof(UnselectedIconOpacity), typeof(double), typeof(MenuItemCell), 1.0);

        public MenuItemCell()
        {
            // Spacing of 10 separates the icon column from the label column.
            ColumnSpacing = 10;
            ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // An 8-unit margin on every side of the 40-unit column leaves a 24-unit square for the
            // picture.
            var unselectedIcon = new Image { Margin = new Thickness(8) };
            // Because source is this, the binding ignores BindingContext and always reads the
            // cell's own UnselectedIcon.
            unselectedIcon.SetBinding(Image.SourceProperty, new Binding(nameof(UnselectedIcon), source: this));
            unselectedIcon.SetBinding(OpacityProperty, new Binding(nameof(UnselectedIconOpacity), source: this));
            Children.Add(unselectedIcon, 0, 0);

            var selectedIcon = new Image { Margin = new Thickness(8) };
            selectedIcon.SetBinding(Image.SourceProperty, new Binding(nameof(SelectedIcon), source: this));
            selectedIcon.SetBinding(OpacityProperty, new Binding(nameof(SelectedIconOpacity), source: this));
            // Added after the unselected icon in the same cell, so this image draws over it
            // whenever both are visible.
            Children.Add(selectedIcon, 0, 0);

            var label = new Label { VerticalOptions = LayoutOptions.Center, FontSize = Fonts.DefaultFontSize };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            // Column 1 is star-sized, so the label gets all width left after the 40-unit column
            // and the spacing.
            Children.Add(label, 1, 0);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// The key of the view the entry opens.
        /// </summary>
        public string ViewKey
        {
            get => (string)GetValue(ViewKeyProperty);
            set => SetValue(ViewKeyProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public ImageSource SelectedIcon
        {
            get => (ImageSource)GetValue(SelectedIconProperty);
            set => SetValue(SelectedIconProperty, value);
        }

        public ImageSource UnselectedIcon
        {
            get => (ImageSource)GetValue(UnselectedIconProperty);
            set => SetValue(UnselectedIconProperty, value);
        }

        public double SelectedIconOpacity
        {
            get => (double)GetValue(SelectedIconOpacityProperty);
            set => SetValue(SelectedIconOpacityProperty, value);
        }

        public double UnselectedIconOpacity
        {
            get => (double)GetValue(UnselectedIconOpacityProperty);
            set => SetValue(UnselectedIconOpacityProperty, value);
        }
    }
}

/*
 * Builds a vertical list of chapter rows from a sequence of KapitelCellContent items and rebuilds
 * every row whenever the item source or the whole-chapter flag changes. Each row is a Grid whose
 * labels, colours, visibility and progress view are bound to its own item, so later changes on an
 * item can update the row without a rebuild. An item whose own IsGanzesKapitelLernen is true gets
 * a single-cell highlighted row showing only its text. Other items get a four-column row with a
 * step number, a name, a progress diagram or shopping-cart icon, and a separator. A tap on any row
 * passes its item to TappedCommand.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Bueffeln.Connectoren;
using Bueffeln.Converter;
using Bueffeln.Interfaces;
using Bueffeln.Menu;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// StackLayout that owns its children: they are regenerated from ItemsSource and should not be
    /// added from outside, because each rebuild clears them.
    /// </summary>
    public class KapitelList : StackLayout
    {
        #region Private Methods

        /// <summary>
        /// Change callback for IsGanzesKapitelLernen; it rebuilds all rows, although the layout
        /// choice in CreateItem reads each item's own flag.
        /// </summary>
        private static void IsGanzesKapitelLernenProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var c = (KapitelList)bindable;
            c.CreateContent();
        }

        /// <summary>
        /// Change callback for ItemsSource; it runs only when the property gets a different value,
        /// so adding to or removing from the same collection does not rebuild the rows.
        /// </summary>
        private static void ItemsSourceProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var c = (KapitelList)bindable;
            c.CreateContent();
        }
        #endregion

        #region Constructor

        public KapitelList()
        {
            // Spacing 0 lets the rows sit directly against each other; the separators are drawn
            // inside the rows instead.
            BackgroundColor = BueffelnHelper.GetStyle().DefaultBackground;
            Spacing = 0;
        }

        #endregion Constructor

        #region Public Properties

        public static readonly BindableProperty IsGanzesKapitelLernenProperty =
        BindableProperty.Create(propertyName: "IsGanzesKapitelLernen",
                returnType: typeof(bool),
                declaringType: typeof(KapitelList),
                defaultValue: false,
                propertyChanged: IsGanzesKapitelLernenProperty_Changed,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Gets or sets a value indicating whether this instance is ganzes kapitel lernen.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is ganzes kapitel lernen; otherwise, <c>false</c>.
        /// </value>
        public bool IsGanzesKapitelLernen
        {
            get => (bool)GetValue(IsGanzesKapitelLernenProperty);
            set => SetValue(IsGanzesKapitelLernenProperty, value);
        }

        /// <summary>
        /// Defaults to null, which CreateContent treats as an empty list.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(propertyName: "ItemsSource", returnType: typeof(IEnumerable<KapitelCellContent>), declaringType: typeof(KapitelList), propertyChanged: ItemsSourceProperty_Changed, defaultBindingMode: BindingMode.OneWay, defaultValue: default(IEnumerable<KapitelCellContent>));

        public IEnumerable<KapitelCellContent> ItemsSource
        {
            get => (IEnumerable<KapitelCellContent>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// No change callback: the command is read only when a row is tapped, so it may be set
        /// before or after the rows are built.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(propertyName: "TappedCommand", returnType: typeof(ICommand), declaringType: typeof(KapitelList), defaultBindingMode: BindingMode.OneWay, defaultValue: default(ICommand));

        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }
        #endregion Public Properties.

        #region Private Methods.

        /// <summary>
        /// Discards all existing rows and creates one row per item in enumeration order; a null
        /// source leaves the list empty.
        /// </summary>
        private void CreateContent()
        {
            Children.Clear();

            if (this.ItemsSource != null)
            {
                foreach (var item in this.ItemsSource)
                {
                    Children.Add(CreateItem(item));
                }
            }
        }

        /// <summary>
        /// Builds the row for one item. The two labels are created first, then placed according to
        /// item.IsGanzesKapitelLernen. Every binding uses the item as its source, independent of
        /// the list's BindingContext.
        /// </summary>
        private View CreateItem(KapitelCellContent item)
        {
            var lblLernschritt = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.DefaultFontSize
            };
            lblLernschritt.SetBinding(Label.TextProperty, new Binding("Number", source: item));
            lblLernschritt.SetBinding(Label.TextColorProperty, new Binding("TextColor", source: item));
            // On iOS the font family comes from the configuration service, and the same check
            // repeats for each label below.
            if (Device.RuntimePlatform == Device.iOS)
            {
                lblLernschritt.FontFamily = BueffelnHelper.GetService<IConfigurationHandler>().GetFontName();
            }

            var lblKapitelName = new Label
            {
                Margin = new Thickness(12, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize,
                LineBreakMode = LineBreakMode.WordWrap
            };
            lblKapitelName.SetBinding(Label.TextProperty, new Binding("Text", source: item));
            lblKapitelName.SetBinding(Label.TextColorProperty, new Binding("TextColor", source: item));
            if (Device.RuntimePlatform == Device.iOS)
            {
                lblKapitelName.FontFamily = BueffelnHelper.GetService<IConfigurationHandler>().GetFontName();
            }

            Grid content;
            if (item.IsGanzesKapitelLernen)
            {
                // Whole-chapter row: one star row and one star column, so the name label fills the
                // grid and is centred on the highlight background.
                content = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    BackgroundColor = BueffelnHelper.GetStyle().ButtonUnterAusgewaehlt
                };

                content.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                content.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                lblKapitelName.HorizontalOptions = LayoutOptions.Center;
                // White text is set after the TextColor binding above, for contrast on the
                // ButtonUnterAusgewaehlt background.
                lblKapitelName.TextColor = Color.White;
                lblKapitelName.FontSize = Fonts.SmallFontSize;
                content.Children.Add(lblKapitelName);
            }
            else
            {
                var line = new SeparatorLine(true, true);
                line.Margin = new Thickness(40, 0);
                // The separator is shown only while the item reports IstNichtAufgeklappt.
                line.SetBinding(IsVisibleProperty, new Binding("IstNichtAufgeklappt", source: item));

                content = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Margin = item.Unterkapitel != null ? (Thickness)new Thickness(25, 0, 0, 0) : new Thickness(0)
                };

                // Rows are 36 units high, then a star row, then a 1-unit row; the columns are a
                // 5-unit gap, an auto-sized column for the number, a star column for the name and
                // an 80-unit column for the status views.
                content.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(36) });
                content.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
                content.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1) });

                content.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(5) });
                content.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                content.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                content.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(80) });
                content.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor", source: item));

                content.AddChild(lblLernschritt, 0, 1, 2, 1);
                content.AddChild(lblKapitelName, 0, 2, 2, 1);

                // The diagram sits in column 3, row 0, and is hidden when ShowEinkaufswagen is
                // true, via the negating converter.
                var statistikView = new LernstandDiagramView(true)
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End,
                    HeightRequest = 27,
                    WidthRequest = 40,
                };
                statistikView.SetBinding(LernstandDiagramView.PercentProperty, new Binding("Percent", source: item));
                statistikView.SetBinding(IsVisibleProperty, new Binding("ShowEinkaufswagen", source: item, converter: new NegateBoolConverter()));
                statistikView.SetBinding(LernstandDiagramView.TextColorProperty, new Binding("TextColor", source: item));
                statistikView.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // The origin is recorded before the menu event is raised, so the
                        // statistics view opened by the event can tell it was called from the
                        // chapter overview.
                        CalledFromConnector.SetCalledFrom("FragenStatistikDetailView", CalledFrom.KapitelUebersicht);
                        MenuHelper.ThrowMenuItemCalledEvent("FragenStatistikDetailView", "Ausführliche Fragenstatistik", false);
                    })
                });
                content.Children.Add(statistikView, 3, 0);

                // The cart image shares column 3, row 0 with the diagram; its visibility is the
                // opposite of the diagram's, so only one of them shows.
                var imgShoppingCart = new Image()
                {
                    Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Controls.ic_shoppingcart.png"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End,
                    HeightRequest = 30,
                    IsVisible = false
                };
                content.Children.Add(imgShoppingCart, 3, 0);
                imgShoppingCart.SetBinding(IsVisibleProperty, new Binding("ShowEinkaufswagen", source: item));

                // Column 3, row 1 likewise holds two labels with opposite visibility: the question
                // count when ShowEinkaufswagen is false and the translated "Vollversion" text when
                // it is true.
                var lblFreeTrial = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = Fonts.TinyFontSize
                };
                lblFreeTrial.SetBinding(Label.TextProperty, new Binding("AnzahlFragenAnzeige", source: item));
                lblFreeTrial.SetBinding(IsVisibleProperty, new Binding("ShowEinkaufswagen", source: item, converter: new NegateBoolConverter()));
                lblFreeTrial.SetBinding(Label.TextColorProperty, new Binding("TextColor", source: item));
                if (Device.RuntimePlatform == Device.iOS)
                {
                    lblFreeTrial.FontFamily = BueffelnHelper.GetService<IConfigurationHandler>().GetFontName();
                }

                content.Children.Add(lblFreeTrial, 3, 1);

                var lblFullVersion = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = Fonts.TinyFontSize,
                    Text = BueffelnHelper.Translate("Vollversion"),
                };
                lblFullVersion.SetBinding(IsVisibleProperty, new Binding("ShowEinkaufswagen", source: item));
                if (Device.RuntimePlatform == Device.iOS)
                {
                    lblFullVersion.FontFamily = BueffelnHelper.GetService<IConfigurationHandler>().GetFontName();
                }

                content.Children.Add(lblFullVersion, 3, 1);

                content.AddChild(line, 2, 0, 1, 4);
            }

            // Applies to both layouts: the item controls whether its row is visible, and its
            // RowHeight is copied once as the requested height, without a binding.
            content.SetBinding(IsVisibleProperty, new Binding("IsVisible", source: item));
            content.HeightRequest = item.RowHeight;

            var tap = new TapGestureRecognizer();
            // The lambda captures this item, so each row passes its own item; if no command is
            // set, a tap does nothing.
            tap.Tapped += (s, e) =>
            {
                this.TappedCommand?.Execute(item);
            };
            content.GestureRecognizers.Add(tap);
            return content;
        }

        /// <summary>
        /// Plays the button sound through the sound service; the rows built above do not attach
        /// this handler to their tap recognizer.
        /// </summary>
        private void Tap_Tapped(object sender, EventArgs e)
        {
            BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.Button);
        }
        #endregion Private Methods
    }
}

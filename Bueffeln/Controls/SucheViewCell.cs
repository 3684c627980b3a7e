/*
 * A single-line search result row with 20-point side gutters and a one-pixel separator along the
 * bottom edge. The label and the separator are bound to the cell's own bindable properties Text
 * and IsLastItem, not to the binding context. The list therefore has to set these per item, and
 * setting IsLastItem hides the separator under the final row.
 */
using Bueffeln.Converter;
using Bueffeln.Logic;
using System;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class SucheViewCell : ViewCell
    {
        /// <summary>
        /// Defaults to an empty string, so a cell whose Text is never set shows an empty label.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
                propertyName: "Text",
                returnType: typeof(string),
                declaringType: typeof(SucheViewCell),
                defaultValue: "",
                defaultBindingMode: BindingMode.OneWay);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty IsLastItemProperty = BindableProperty.Create(
                propertyName: "IsLastItem",
                returnType: typeof(bool),
                declaringType: typeof(SucheViewCell),
                defaultValue: false,
                defaultBindingMode: BindingMode.OneWay);
        public bool IsLastItem
        {
            get { return (bool)GetValue(IsLastItemProperty); }
            set { SetValue(IsLastItemProperty, value); }
        }

        public SucheViewCell()
        {
            // Three columns: fixed 20-point gutters on each side of a Star column for the text.
            var grid = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                    {
                        new ColumnDefinition() { Width = 20 },
                        new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition() { Width = 20 }
                    }
            };


            var label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = Fonts.DefaultFontSize
            };
            // Source is this cell, so the label shows the cell's Text property.
            label.SetBinding(Label.TextProperty, new Binding() { Path = "Text", Source = this });

            grid.Children.Add(label, 1, 0);

            var lineBox = new BoxView()
            {
                HeightRequest = 1,
                BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor"),
                VerticalOptions = LayoutOptions.End
            };
            // Visibility comes from IsLastItem passed through NegateBoolConverter. With the false
            // default, the line is shown until a row is marked as last.
            lineBox.SetBinding(VisualElement.IsVisibleProperty, new Binding() { Path = "IsLastItem", Source = this, Converter = new NegateBoolConverter() });
            // Placed through AddChild with arguments 1 and 3, which match this grid's one row and
            // three columns, so the line runs under all of them.
            grid.AddChild(lineBox, 0, 0, 1, 3);

            View = grid;
        }
    }
}

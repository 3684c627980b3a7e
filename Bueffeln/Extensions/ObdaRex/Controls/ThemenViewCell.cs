/*
 * Builds a Xamarin.Forms list cell that draws a rounded, bordered card. The card has an icon on
 * the left, a title in the top row with a delete image beside it, and a status row under a thin
 * divider. Ten bindable properties hold the shown values and the two commands. The constructor
 * binds each child view to these properties on the cell itself, so a list binds data to the cell's
 * properties and the values then flow into the children. A tap on the delete image runs
 * DeleteContentCommand, and a tap on the card runs TapCommand; both receive the cell's
 * BindingContext as the parameter.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Bueffeln.Shared;
using Bueffeln.Controls;

namespace Bueffeln.Extensions.ObdaRex.Controls
{
    /// <summary>
    /// Cell for a ListView-style list. Every visual child is created once in the constructor and is
    /// then driven only through the bindable properties below.
    /// </summary>
    public class ThemenViewCell : ViewCell
    {
        /// <summary>
        /// When nothing sets or binds Text, the title label shows the default "Thema".
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(ThemenViewCell), "Thema");
        /// <summary>
        /// Icon and StatusIcon have no default image, so their image views stay empty until a
        /// source is set.
        /// </summary>
        public static readonly BindableProperty IconProperty = BindableProperty.Create("Icon", typeof(ImageSource), typeof(ThemenViewCell), null);
        public static readonly BindableProperty StatusIconProperty = BindableProperty.Create("StatusIcon", typeof(ImageSource), typeof(ThemenViewCell), null);
        public static readonly BindableProperty IconTextProperty = BindableProperty.Create("IconText", typeof(string), typeof(ThemenViewCell), null);
        public static readonly BindableProperty IconTextColorProperty = BindableProperty.Create("IconTextColor", typeof(Color), typeof(ThemenViewCell), null);
        public static readonly BindableProperty StatusProperty = BindableProperty.Create("Status", typeof(string), typeof(ThemenViewCell), null);
        public static readonly BindableProperty StatusColorProperty = BindableProperty.Create("StatusColor", typeof(Color), typeof(ThemenViewCell), null);
        /// <summary>
        /// DeleteContent defaults to false, so the delete image stays hidden until the property is
        /// set or bound to true.
        /// </summary>
        public static readonly BindableProperty DeleteContentProperty = BindableProperty.Create("DeleteContent", typeof(Boolean), typeof(ThemenViewCell), false);
        /// <summary>
        /// Both commands default to null. The tap handlers use null-conditional calls, so a tap
        /// with no command set does nothing.
        /// </summary>
        public static readonly BindableProperty DeleteContentCommandProperty = BindableProperty.Create("DeleteContentCommand", typeof(Command), typeof(ThemenViewCell), null);
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create("TapCommand", typeof(Command), typeof(ThemenViewCell), null);

        /// <summary>
        /// Each CLR property below only wraps GetValue and SetValue on its BindableProperty.
        /// Because the children bind to these properties, assigning a wrapper has the same effect
        /// on the view as binding the property from XAML.
        /// </summary>
        public string Text
        {
            get
            {
                return ((string)(base.GetValue(ThemenViewCell.TextProperty)));
            }
            set
            {
                base.SetValue(ThemenViewCell.TextProperty, value);
            }
        }

        public ImageSource Icon
        {
            get
            {
                return ((ImageSource)(base.GetValue(ThemenViewCell.IconProperty)));
            }
            set
            {
                base.SetValue(ThemenViewCell.IconProperty, value);
            }
        }

        public ImageSource StatusIcon
        {
            get
            {
                return ((ImageSource)(base.GetValue(ThemenViewCell.StatusIconProperty)));
            }
            set
            {
                base.SetValue(ThemenViewCell.StatusIconProperty, value);
            }
        }

        public string IconText
        {
            get
            {
                return ((string)(base.GetValue(ThemenViewCell.IconTextProperty)));
            }
            set
            {
                base.SetValue(ThemenViewCell.IconTextProperty, value);
            }
        }

        public Color IconTextColor
        {
            get
            {
                return ((Color)(base.GetValue(ThemenViewCell.IconTextColorProperty)));
            }
            set
            {
                base.SetValue(ThemenViewCell.IconTextColorProperty, value);
            }
        }

        public string Status
        {
            get
            {
                return ((string)(base.GetValue(ThemenViewCell.StatusProperty)));
            }
            set
            {
                base.SetValue(ThemenViewCell.StatusProperty, value);
            }
        }

        public Color StatusColor
        {
            get
            {
                return ((Color)(base.GetValue(ThemenViewCell.StatusColorProperty)));
            }
            set
            {
                base.SetValue(ThemenViewCell.StatusColorProperty, value);
            }
        }

        public bool DeleteContent
        {
            get
            {
                return ((bool)(base.GetValue(ThemenViewCell.DeleteContentProperty)));
            }
            set
            {
                base.SetValue(ThemenViewCell.DeleteContentProperty, value);
            }
        }

        public Command DeleteContentCommand
        {
            get
            {
                return ((Command)(base.GetValue(ThemenViewCell.DeleteContentCommandProperty)));
            }
            set
            {
                base.SetValue(ThemenViewCell.DeleteContentCommandProperty, value);
            }
        }

        public Command TapCommand
        {
            get
            {
                return ((Command)(base.GetValue(ThemenViewCell.TapCommandProperty)));
            }
            set
            {
                base.SetValue(ThemenViewCell.TapCommandProperty, value);
            }
        }

        /// <summary>
        /// Child views exist only as locals. After construction they are reached only through the
        /// bindings and through the grid they are added to.
        /// </summary>
        public ThemenViewCell()
        {
            BueffelnImage ProductIconVisible;
            Label DescriptionLabel;
            Image DeleteImage;
            BoxView DividerLine;
            BueffelnImage TimeIcon;
            Label TimeErstelltLabel;
            Label MedthodLabel;
            Grid grid;
            Grid contains;
            // The two star rows share the 50-unit height request, so each row gets about 25 units.
            // The first column is OnPlatform(90, 90, 100) minus 10, which gives 80 for the first
            // two platform values and 90 for the third. Columns 1 and 3 are fixed at 40, and
            // column 2 takes the remaining width.
            grid = (new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(BueffelnHelper.OnPlatform(90, 90, 100) - 10) },
                    new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) }
                }
            });
            // contains is the same Grid instance as grid. Children added through contains
            // therefore end up in the grid that later becomes the Frame's content.
            contains = grid;
            ProductIconVisible = new BueffelnImage
            {
                Margin = 1
            };
            // The binding source is this, not the BindingContext. The image therefore follows the
            // cell's own Icon property, whatever the row's data object is.
            ProductIconVisible.SetBinding(Image.SourceProperty, new Binding("Icon", BindingMode.Default, null, null, null, this));
            contains.Children.Add(ProductIconVisible, 0, 0);
            // Spanning both rows lets the icon fill the full card height in column 0.
            Grid.SetRowSpan(ProductIconVisible, 2);
            DescriptionLabel = new Label
            {
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = Fonts.SmallFontSize
            };
            DescriptionLabel.SetBinding(Label.TextProperty, new Binding("Text", BindingMode.Default, null, null, null, this));
            contains.Children.Add(DescriptionLabel, 1, 0);
            // The title takes columns 1 and 2 of the top row. Column 3 stays free for the delete
            // image.
            Grid.SetColumnSpan(DescriptionLabel, 2);
            DeleteImage = new Image
            {
                HeightRequest = 25,
                WidthRequest = 25,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Controls.sachgebiet_close.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // IsVisible follows DeleteContent, which shows or hides the delete button for each
            // cell.
            DeleteImage.SetBinding(Image.IsVisibleProperty, new Binding("DeleteContent", BindingMode.Default, null, null, null, this));
            TapGestureRecognizer deleteTapGesture = new TapGestureRecognizer();
            // BindingContext is read when the tap happens, not when the cell is built. A recycled
            // cell therefore passes the item it is currently showing.
            deleteTapGesture.Tapped += delegate (object s, EventArgs e)
            {
                DeleteContentCommand?.Execute(BindingContext);
            };
            DeleteImage.GestureRecognizers.Add(deleteTapGesture);
            contains.Children.Add(DeleteImage, 3, 0);
            DividerLine = new BoxView
            {
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Black
            };
            // The divider starts at column 1 and spans three columns, so it runs from column 1 to
            // column 3 and does not pass under the product icon. VerticalOptions.Start pins it to
            // the top of the lower row, where it separates the title from the status line.
            contains.Children.Add(DividerLine, 1, 1);
            Grid.SetColumnSpan(DividerLine, 3);
            TimeIcon = new BueffelnImage
            {
                BackgroundColor = Color.FromRgba(0, 0, 0, 0),
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            TimeIcon.SetBinding(Image.SourceProperty, new Binding("StatusIcon", BindingMode.Default, null, null, null, this));
            // The status icon shares grid cell (1, 1) with the divider. At 30 wide inside the
            // 40-wide column, End alignment leaves a 10-unit gap on the left.
            contains.Children.Add(TimeIcon, 1, 1);
            TimeErstelltLabel = new Label
            {
                Margin = new Thickness(5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize
            };
            // Both the text and the text colour of this label come from the cell's IconText and
            // IconTextColor properties.
            TimeErstelltLabel.SetBinding(Label.TextProperty, new Binding("IconText", BindingMode.Default, null, null, null, this));
            TimeErstelltLabel.SetBinding(Label.TextColorProperty, new Binding("IconTextColor", BindingMode.Default, null, null, null, this));
            // This label sits at the start of column 2 in the lower row, next to the status icon.
            contains.Children.Add(TimeErstelltLabel, 2, 1);
            MedthodLabel = new Label
            {
                Margin = new Thickness(10, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize
            };
            MedthodLabel.SetBinding(Label.TextProperty, new Binding("Status", BindingMode.Default, null, null, null, this));
            MedthodLabel.SetBinding(Label.TextColorProperty, new Binding("StatusColor", BindingMode.Default, null, null, null, this));
            // MedthodLabel also starts in column 2 but spans columns 2 and 3 and aligns to the
            // end. It shares space with TimeErstelltLabel, and the two sit at opposite ends of the
            // same area, so long texts in both can overlap.
            contains.Children.Add(MedthodLabel, 2, 1);
            Grid.SetColumnSpan(MedthodLabel, 2);
            // IsClippedToBounds together with CornerRadius 15 cuts the grid's children, such as
            // the left icon, to the rounded corners. The background colour is looked up from the
            // "DefaultBackgroundColor" style key when the cell is constructed.
            base.View = new Frame
            {
                Margin = 5,
                CornerRadius = 15,
                BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultBackgroundColor"),
                Padding = new Thickness(0),
                IsClippedToBounds = true,
                HasShadow = false,
                Content = grid,
                BorderColor = Color.Black
            };
            // This recognizer sits on the whole Frame, so a tap anywhere on the card, including
            // the labels and icons, can start TapCommand.
            TapGestureRecognizer cellTapGesture = new TapGestureRecognizer();
            cellTapGesture.Tapped += delegate (object s, EventArgs e)
            {
                TapCommand?.Execute(BindingContext);
            };
            base.View.GestureRecognizers.Add(cellTapGesture);
        }

        /// <summary>
        /// Runs DeleteContentCommand with the current BindingContext, the same action as the inline
        /// handler attached to the delete image.
        /// </summary>
        private void DeleteImage_Tapped(object s, EventArgs e)
        {
            DeleteContentCommand?.Execute(BindingContext);
        }
        /// <summary>
        /// Runs TapCommand with the current BindingContext, the same action as the inline handler
        /// attached to the Frame.
        /// </summary>
        private void StackLayout_Tapped(object s, EventArgs e)
        {
            TapCommand?.Execute(BindingContext);
        }
    }
}

/*
 * Builds a form for changing the password: three masked entries whose text binds to OldPwd,
 * NewPwd1 and NewPwd2 on the view model's Model, a link that runs PwdVergessenCommand, a red error
 * label bound to FehlerText and a button that runs ActionCommand and is locked by ButtonLocked.
 * SetBindingContext supplies a new PasswortAendernViewModel, and every binding path here is
 * resolved against it. GetContent only lays out controls and wires bindings; checking the input
 * and submitting it happen behind those bound commands and properties.
 */
using Bueffeln.Controls;
using Bueffeln.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Bueffeln.Views
{
    public class PasswortAendernView : BackgroundViewBase
    {
        #region Methods

        protected override View GetContent()
        {
            // On this screen the header offers only a back action.
            this.GetMenuHeaderContent().MenuType = MenuType.BackOnly;

            // Nine rows alternate labels and entries: entry rows 1, 4 and 6 are fixed at 40 and
            // the rest size to content; column 0 is 220 wide and column 1 takes the remaining
            // width, used only by the spanning error label and button.
            var grid = new Grid
            {
                RowSpacing = 10,

                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 40 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 40 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 40 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                },
                ColumnDefinitions   =
                {
                    new ColumnDefinition { Width = new GridLength(220) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Padding = new Thickness(25, 10)
            };

            // Grid.Children.Add takes column before row, so (0, 0) is column 0, row 0 and (0, 3)
            // is column 0, row 3; AddChild further down takes row first.
            grid.Children.Add(new Label { Text = BueffelnHelper.Translate("PasswortAendernView_AltesPasswort"), VerticalOptions = LayoutOptions.Center, FontSize = Fonts.DefaultFontSize }, 0, 0);
            var altesPasswortEntry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                Margin = 0,
                IsPassword = true,
                ReturnType = ReturnType.Next,
                HorizontalTextAlignment = TextAlignment.Start
            };
            // Entry.Text binds two-way by default, so each keystroke writes Model.OldPwd.
            altesPasswortEntry.SetBinding(Entry.TextProperty, "Model.OldPwd");
            grid.Children.Add(new Frame
            {
                CornerRadius = 10,
                BorderColor = BueffelnHelper.GetStyle().DefaultSeperatorLineColorLight,
                HasShadow   = false,
                Padding     = new Thickness(5, 0),
                Content     = altesPasswortEntry
            }, 0, 1);
            var pwdVergessenTap = new TapGestureRecognizer();
            // The gesture inherits the page's BindingContext through the label, so the command is
            // looked up on the view model.
            pwdVergessenTap.SetBinding(TapGestureRecognizer.CommandProperty, "PwdVergessenCommand");
            grid.Children.Add(new Label
            {
                Text = BueffelnHelper.Translate("PasswortAendernView_PasswortVergessen"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.DefaultFontSize,
                TextColor = BueffelnHelper.GetStyle().RoundedButtonBackgroundColor,
                TextDecorations = TextDecorations.Underline,
                Margin = new Thickness(0, 0, 0, 10),
                GestureRecognizers =
                {
                    pwdVergessenTap
                }
            }, 0, 2);
            grid.Children.Add(new Label { Text = BueffelnHelper.Translate("PasswortAendernView_NeuesPasswort"), VerticalOptions = LayoutOptions.Center, FontSize = Fonts.DefaultFontSize }, 0, 3);
            // Next only sets the keyboard's return key; no Completed handler here moves focus to
            // the next entry.
            var neuesPasswortEntry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                Margin = 0,
                IsPassword = true,
                ReturnType = ReturnType.Next,
                HorizontalTextAlignment = TextAlignment.Start
            };
            neuesPasswortEntry.SetBinding(Entry.TextProperty, "Model.NewPwd1");
            grid.Children.Add(new Frame
            {
                CornerRadius = 10,
                BorderColor = BueffelnHelper.GetStyle().DefaultSeperatorLineColorLight,
                HasShadow   = false,
                Padding     = new Thickness(5, 0),
                Content     = neuesPasswortEntry
            }, 0, 4);
            grid.Children.Add(new Label { Text = BueffelnHelper.Translate("PasswortAendernView_NeuesPasswortWiederholen"), VerticalOptions = LayoutOptions.Center, FontSize = Fonts.DefaultFontSize }, 0, 5);
            var neuesPasswortWiederholenEntry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                Margin = 0,
                IsPassword = true,
                ReturnType = ReturnType.Done,
                HorizontalTextAlignment = TextAlignment.Start
            };
            neuesPasswortWiederholenEntry.SetBinding(Entry.TextProperty, "Model.NewPwd2");
            grid.Children.Add(new Frame
            {
                CornerRadius = 10,
                BorderColor = BueffelnHelper.GetStyle().DefaultSeperatorLineColorLight,
                HasShadow   = false,
                Padding     = new Thickness(5, 0),
                Content     = neuesPasswortWiederholenEntry
            }, 0, 6);
            var fehlerLabel = new Label { VerticalOptions = LayoutOptions.Center, FontSize = Fonts.DefaultFontSize, TextColor = Color.Red };
            fehlerLabel.SetBinding(Label.TextProperty, "Model.FehlerText");
            // Arguments are row 7, column 0, one row, two columns, so the message can use the full
            // width instead of the 220 of column 0.
            grid.AddChild(fehlerLabel, 7, 0, 1, 2);

            var passwortAendernButton = new RoundedButton
            {
                Text = BueffelnHelper.Translate("PasswortAendernView_PasswortAendern"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 10, 10, 0)
            };
            // The view model's Model controls through ButtonLocked when the change can be
            // submitted.
            passwortAendernButton.SetBinding(RoundedButton.IsLockedProperty, "Model.ButtonLocked");
            passwortAendernButton.SetBinding(RoundedButton.CommandProperty, "ActionCommand");
            // Row 8, spanning both columns like the error label above it.
            grid.AddChild(passwortAendernButton, 8, 0, 1, 2);

            return grid;
        }

        protected override void SetBindingContext()
        {
            // A new view model is created on every call and no reference to it is kept; the
            // controls reach it only through their bindings.
            this.BindingContext = new PasswortAendernViewModel();
        }

        #endregion Methods
    }
}

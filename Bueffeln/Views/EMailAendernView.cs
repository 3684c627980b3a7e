
/*
 * Builds a form for changing the account's e-mail address in a two-column grid. It holds an
 * address entry, a password entry, a red error line and a confirm button. Every shown value and
 * the button's state reach the screen through binding paths, so the form fills once
 * SetBindingContext has set an EMailAendernViewModel as its context.
 */
using Xamarin.Forms;
namespace Bueffeln.Views
{
    public class EMailAendernView : BackgroundViewBase
    {
        /// <summary>
        /// The returned grid is the view body, and the row indices used below must stay in step
        /// with these six row definitions, because inserting a row shifts every later index by one.
        /// </summary>
        protected override View GetContent()
        {
            // Close replaces the default header menu, so this form is left only through the close
            // action.
            GetMenuHeaderContent().MenuType = MenuType.Close;
            // Six rows: email label, email entry, password label, password entry, error text,
            // button; the 40-unit rows give entries a fixed height.
            var contentGrid = new Grid() { RowSpacing = 10 };
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = 40 });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = 40 });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            // The first column is fixed at 220; labels and entries sit in column 0, while error
            // and button span both columns.
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 220 });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            // The padding is 25 units on the left and right and 10 units on the top and bottom.
            contentGrid.Padding = new Thickness(25, 10);

            // EMail label
            contentGrid.Children.Add(new Label() { VerticalOptions = LayoutOptions.Center, FontSize = Fonts.DefaultFontSize, Text = BueffelnHelper.Translate($"{nameof(EMailAendernView)}_EMail") }, 0, 0);

            // EMail entry
            contentGrid.Children.Add(new Frame { CornerRadius = 10,  BorderColor = BueffelnHelper.GetStyle().DefaultSeperatorLineColorLight, HasShadow = false, Padding = new Thickness(5, 0) }
                .SetContent(new Bueffeln.Controls.BorderedEntry { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.Black, Margin = 0, Keyboard = Keyboard.Email, ReturnType = ReturnType.Next }
                    .Bind(Entry.TextProperty, "Model.EMail")), 0, 1);

            // Passwort label
            contentGrid.Children.Add(new Label() { VerticalOptions = LayoutOptions.Center, FontSize = Fonts.DefaultFontSize, Text = BueffelnHelper.Translate($"{nameof(EMailAendernView)}_Passwort") }, 0, 2);

            // Passwort entry
            contentGrid.Children.Add(new Frame { CornerRadius = 10,  BorderColor = BueffelnHelper.GetStyle().DefaultSeperatorLineColorLight, HasShadow = false, Padding = new Thickness(5, 0) }
                .SetContent(new Bueffeln.Controls.BorderedEntry { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.Black, IsPassword = true }
                    .Bind(Entry.TextProperty, "Model.Pwd")), 0, 3);

            // EMail Fehler
            contentGrid.AddChild(new Label { VerticalOptions = LayoutOptions.Center, FontSize = Fonts.DefaultFontSize, TextColor = Color.Red }
                .Bind(Label.TextProperty, "Model.EMailFehler"), 4, 0, 1, 2);

            // EMail ändern button
            contentGrid.AddChild(new Bueffeln.Controls.RoundedButton { Text = BueffelnHelper.Translate($"{nameof(EMailAendernView)}_EMailAendern"), HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(10, 10, 10, 0) }
                .Bind(Bueffeln.Controls.RoundedButton.IsLockedProperty, "Model.ButtonLocked")
                .Bind(Bueffeln.Controls.RoundedButton.CommandProperty, "ActionCommand"), 5, 0, 1, 2);

            return contentGrid;
        }

        protected override void SetBindingContext()
        {
            // Setting BindingContext makes each path above resolve against this view model, for
            // example Model.EMail against its Model property.
            BindingContext = new ViewModel.EMailAendernViewModel();
        }

    }
}

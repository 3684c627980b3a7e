/*
 * Builds the profile screen as one fixed grid of labelled rows and buttons, and pairs it with a
 * new ProfilViewModel set as binding context. GetContent lays out the controls and attaches
 * bindings by path only, so nothing is read until the view model is in place. Paths starting with
 * "Model." read display state and enable flags from the view model's Model object. The other paths
 * read commands straight off the view model. The view itself holds no state beyond the controls it
 * creates.
 */
using System;
using Bueffeln.Controls;
using Bueffeln.ViewModel;
using Xamarin.Forms;

namespace Bueffeln.Views
{
    public class ProfilView : BackgroundViewBase
    {
        protected override View GetContent()
        {
            // A Grid child inherits the grid's binding context, so every Binding created below
            // resolves against the ProfilViewModel set in SetBindingContext.
            var result = new Grid() { BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor }; 
            result.RowSpacing= 0;
            result.Padding = new Thickness(25, 0, 25, 25);
           
            // The first five 70-high rows hold one caption per row: user name, password, e-mail,
            // learning status and question catalog.
            result.RowDefinitions.Add(new RowDefinition { Height = 70 });
            result.RowDefinitions.Add(new RowDefinition { Height = 70 });
            result.RowDefinitions.Add(new RowDefinition { Height = 70 });
            result.RowDefinitions.Add(new RowDefinition { Height = 70 });
            result.RowDefinitions.Add(new RowDefinition { Height = 70 });
            result.RowDefinitions.Add(new RowDefinition { Height = 20 });
            result.RowDefinitions.Add(new RowDefinition { Height = 70 });
            // The star row takes all height left after the fixed rows, which pushes the rows
            // defined after it to the bottom of the screen.
            result.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            result.RowDefinitions.Add(new RowDefinition { Height = 50 });
            result.RowDefinitions.Add(new RowDefinition { Height = 20 });
            

            // Column 0 stretches to hold captions and the values that share their cell; column 1
            // is a fixed 150 wide for the action buttons.
            result.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star});
            result.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });

            // Xamarin's Grid.Children.Add takes column first and then row, so (0, 0) is column 0,
            // row 0.
            result.Children.Add(new Label
            {
                Text = BueffelnHelper.Translate("Profil_Benutzername"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.DefaultFontSize
            }, 0, 0);
            // GetLine returns a new separator on each call, because one Xamarin view instance can
            // have only a single parent.
            GridExtension.AddChild(result, GetLine(), 0, 0, 1, 2);
            // End alignment pushes the bound user name to the right edge of its cell, opposite the
            // left-aligned caption.
            var benutzername = new Label()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                FontSize = Fonts.DefaultFontSize,
                TextColor = BueffelnHelper.GetStyle().RoundedButtonBackgroundColor
            };
            benutzername.SetBinding(Label.TextProperty, new Binding("Model.Benutzername"));
            result.AddChild(benutzername, 0, 0, 1, 2);
            result.Children.Add(new Label()
            {
                Text = BueffelnHelper.Translate("Profil_Passwort"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.DefaultFontSize
            }, 0, 1);
            GridExtension.AddChild(result, GetLine(), 1, 0, 1, 2);
            var passwortButton = new RoundedButton()
            {
                Text = BueffelnHelper.Translate("Profil_Aendern"),
                VerticalOptions = LayoutOptions.Center
            };
            // The button holds no click logic of its own; pressing it runs whatever command the
            // view model exposes under this name.
            passwortButton.SetBinding(RoundedButton.CommandProperty, new Binding("PasswortAendernCommand"));
            result.Children.Add(passwortButton, 1, 1);
            result.Children.Add(new Label()
            {
                Text = BueffelnHelper.Translate("Profil_EMail"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.DefaultFontSize
            }, 0, 2);
            GridExtension.AddChild(result, GetLine(), 2, 0, 1, 2);
            var emailButton = new RoundedButton()
            {
                Text = BueffelnHelper.Translate("Profil_Aendern"),
                VerticalOptions = LayoutOptions.Center
            };
            emailButton.SetBinding(RoundedButton.CommandProperty, new Binding("EMailAendernCommand"));
            result.Children.Add(emailButton, 1, 2);
            // The e-mail value shares column 0, row 2 with its caption, and the 61-unit left
            // margin starts it after the caption text. Tail truncation cuts long addresses instead
            // of letting them run under the button in column 1.
            var email = new Label()
            {
                Margin = new Thickness(61, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Fonts.DefaultFontSize,
                TextColor = BueffelnHelper.GetStyle().RoundedButtonBackgroundColor,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            email.SetBinding(Label.TextProperty, new Binding("Model.EMail"));
            result.Children.Add(email, 0, 2);
            result.Children.Add(new Label()
            {
                Text = BueffelnHelper.Translate("Profil_Lernstand"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.DefaultFontSize
            }, 0, 3);
            GridExtension.AddChild(result, GetLine(), 3, 0, 1, 2);
            var syncButton = new RoundedButton()
            {
                Text = BueffelnHelper.Translate("Profil_Synchronisieren"),
                VerticalOptions = LayoutOptions.Center,
                PressType = RoundedButton.ButtonPress.Reset,
            };
            // The sync button is enabled only while Model.LernstandSynchronisierenEnabled is true,
            // independent of the ThemaAktiv flag used below.
            syncButton.SetBinding(RoundedButton.IsEnabledProperty, new Binding("Model.LernstandSynchronisierenEnabled"));
            syncButton.SetBinding(RoundedButton.CommandProperty, new Binding("LernstandSynchronisierenCommand"));
            result.Children.Add(syncButton, 1, 3);
            // Like the e-mail value, this label shares its cell with a caption, here
            // "Profil_Lernstand", and is offset by an 87-unit left margin.
            var lastSync = new Label()
            {
                Margin = new Thickness(87, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Fonts.DefaultFontSize,
                TextColor = BueffelnHelper.GetStyle().RoundedButtonBackgroundColor
            };
            lastSync.SetBinding(Label.TextProperty, new Binding("Model.LastSync"));
            // The last-sync text is shown only while Model.ThemaAktiv is true, the same flag that
            // enables the catalog update button.
            lastSync.SetBinding(Label.IsVisibleProperty, new Binding("Model.ThemaAktiv"));
            result.Children.Add(lastSync, 0, 3);
            result.Children.Add(new Label()
            {
                Text = BueffelnHelper.Translate("Profil_Fragenkatalog"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.DefaultFontSize
            }, 0, 4);
            var aktualisierenButton = new RoundedButton()
            {
                Text = BueffelnHelper.Translate("Profil_Aktualisieren"),
                VerticalOptions = LayoutOptions.Center
            };
            aktualisierenButton.SetBinding(RoundedButton.CommandProperty, new Binding("FragenkatalogAktualisierenCommand"));
            aktualisierenButton.SetBinding(RoundedButton.IsEnabledProperty, new Binding("Model.ThemaAktiv"));
            result.Children.Add(aktualisierenButton, 1, 4);
            // The news box gets its content only through the bound Model.News property and spans
            // the grid's width.
            var news = new NewsBox();
            news.SetBinding(NewsBox.NewsProperty, new Binding("Model.News"));
            GridExtension.AddChild(result, news, 5, 0, 1, 2);
            var abmeldenButton = new RoundedButton()
            {
                Text = BueffelnHelper.Translate("Profil_Abmelden"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 20, 0)
            };
            // The logout button binds IsLocked rather than IsEnabled, so its blocked state comes
            // from the RoundedButton control and Model.AbmeldenButtonLocked.
            abmeldenButton.SetBinding(RoundedButton.IsLockedProperty, new Binding("Model.AbmeldenButtonLocked"));
            abmeldenButton.SetBinding(RoundedButton.CommandProperty, new Binding("LogoutCommand"));
            result.AddChild(abmeldenButton, 6, 0, 1, 2);
            // Default and pressed colours are set to the same red-on-white values, so pressing
            // does not change how the delete button looks.
            var loeschenButton = new RoundedButton()
                {
                    Text = BueffelnHelper.Translate("Löschen"),
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(20, 0, 20, 0),
                BackgroundColorDefault = Xamarin.Forms.Color.White,
                BorderColorDefault = Xamarin.Forms.Color.Red,
                TextColorDefault = Xamarin.Forms.Color.Red,
                BackgroundColorPressed = Xamarin.Forms.Color.White,
                BorderColorPressed = Xamarin.Forms.Color.Red,
                TextColorPressed = Xamarin.Forms.Color.Red,
                PressType = RoundedButton.ButtonPress.Reset,
                };
            loeschenButton.SetBinding(RoundedButton.CommandProperty, new Binding("LoeschenCommand"));
            result.AddChild(loeschenButton, 8, 0, 1, 2);
            // The version text is built once here from the configured app version and is not
            // bound, so it does not change while the view exists.
            result.AddChild(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                FontSize = 10,
                TextColor = BueffelnHelper.GetStyle().LightGray,
                Text = "Version: " + BueffelnHelper.Config().GetAppVersion()
            }, 9, 0, 1, 2);

            return result;
        }

        /// <summary>
        /// Supplies the context that all paths in GetContent resolve against; each call creates a
        /// fresh ProfilViewModel.
        /// </summary>
        protected override void SetBindingContext()
        {
            BindingContext = new ProfilViewModel();
        }

        /// <summary>
        /// Builds one separator line, inset 20 units on both sides, for use under a profile row.
        /// </summary>
        private Bueffeln.Controls.SeparatorLine GetLine()
        {
            var result = new Bueffeln.Controls.SeparatorLine(true, true);
            result.Margin = new Thickness(20, 0, 20, 0);
            return result;
        }

    }
}

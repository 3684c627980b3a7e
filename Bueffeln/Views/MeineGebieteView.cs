/*
 * Builds a screen of topics in two bindable stacks: active topics, where a tap runs
 * TapThemaCommand and a bookmark tap removes the topic, and the full list, where a tap adds a
 * topic to the active ones. SetBindingContext creates the view model that GetContent later reads
 * for item sources and command sources, so it has to run first. Each size change also starts an
 * automatic web sync for the topic the thema service returns, run through the overlay helper, and
 * reports any exception instead of letting it propagate. The second list, its title and the
 * separator all follow the model's ShowAlleMeineGebiete flag.
 */
using Bueffeln.Controls;
using Bueffeln.Dtos.Database;
using Bueffeln.ViewModel;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Bueffeln.Views
{
    public class MeineGebieteView : BackgroundViewBase
    {
        #region Fields

        /// <summary>
        /// Created in SetBindingContext with this view passed in; the item templates use it as an
        /// explicit binding source for their commands.
        /// </summary>
        private MeineGebieteViewModel viewModel;

        /// <summary>
        /// Root layout built in GetContent; kept so ScrollToTopAsync can scroll to it.
        /// </summary>
        private Grid grid;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Must run before GetContent, which dereferences viewModel.Model and would throw a
        /// NullReferenceException while this field is still null.
        /// </summary>
        protected override void SetBindingContext()
        {
            this.viewModel = new MeineGebieteViewModel(this);
            this.BindingContext = this.viewModel;
        }

        protected override void OnSizeChanged(object sender, EventArgs e)
        {
            base.OnSizeChanged(sender, e);

            // Runs again on every size change, so a rotation or resize starts another sync
            // attempt.
            OverlayHelper.LoadAsync(() =>
            {
                try
                {
                    // GetThema(false) may give null; the null-conditional check below then skips
                    // the sync, as it does for an empty obj_id.
                    Thema ToDoThema = BueffelnHelper.GetService<IThemaAccess>().GetThema(false);
                    if (!string.IsNullOrEmpty(ToDoThema?.obj_id))
                    {
                        BueffelnHelper.GetService<IWebSyncHandler>().DoAutomWebSyncAsync(ToDoThema.obj_id);
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions thrown while fetching the topic or starting the sync are reported
                    // and swallowed, so a failed sync does not interrupt layout.
                    ExceptionHandler.ReportBackgroundException(exc, "MeineGebieteView => DoAutomWebSync failed");
                }
            });
        }

        /// <summary>
        /// Four rows size to their content and the last row is Star, so the button row takes
        /// whatever height is left.
        /// </summary>
        protected override View GetContent()
        {
            grid = new Grid
            {
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                RowSpacing      = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions      =
                {
                    new RowDefinition { Height = GridLength.Auto }, // Titel "Meine Lerngebiete"
                    new RowDefinition { Height = GridLength.Auto }, // Container der "Mein Gebiet" Themen
                    new RowDefinition { Height = GridLength.Auto }, // SeparatorLine
                    new RowDefinition { Height = GridLength.Auto }, // Container der "Alle Gebiete" Themen
                    new RowDefinition { Height = GridLength.Star } // MehrEntdeckenButton
                },
                ColumnDefinitions   =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            // Titel "Meine Lerngebiete"
            Label titel1 = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = BueffelnHelper.GetStyle().DefaultTextColor,
                FontSize = Fonts.DefaultFontSize,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 5, 0, 10),
                Text = BueffelnHelper.Translate("MeineGebieteView_Titel1")
            };
            this.grid.Children.Add(titel1, 0, 0);

            // Data Template für "Mein Gebiet" Themen
            DataTemplate aktivThemen_DataTemplate = new DataTemplate(() =>
            {
                var item = new MeineGebieteElement();
                item.SetBinding(MeineGebieteElement.TextProperty, "Text");
                item.SetBinding(MeineGebieteElement.IconProperty, "Icon");
                item.SetBinding(MeineGebieteElement.IsAktivProperty, "IsAktiv");
                item.SetBinding(MeineGebieteElement.IsExpandedProperty, "IsExpanded");
                item.SetBinding(MeineGebieteElement.FrameBackgroundColorProperty, "FrameBackgroundColor");
                item.SetBinding(MeineGebieteElement.FrameTextColorProperty, "FrameTextColor");
                // Inside a template the BindingContext is the list item, so commands that live on
                // the view model need this explicit source, while the properties above bind to the
                // item itself.
                item.SetBinding(MeineGebieteElement.TapCommandProperty, new Binding("TapThemaCommand", source: this.viewModel));
                // Only active entries bind a bookmark command, and it removes the topic from the
                // active list.
                item.SetBinding(MeineGebieteElement.TapBookmarkCommandProperty, new Binding("RemoveAktivesThemaCommand", source: this.viewModel));

                return item;
            });

            // Container der "Mein Gebiet" Themen
            var aktivThemen_Layout = new StackLayout { IsVisible = true, Spacing = 0, Margin = new Thickness(10, 0) };
            // Data Source für "Mein Gebiet" Themen
            BindableLayout.SetItemsSource(aktivThemen_Layout, this.viewModel.Model.ThemenListAktiv);
            BindableLayout.SetItemTemplate(aktivThemen_Layout, aktivThemen_DataTemplate);
            // Shown in place of items while ThemenListAktiv is empty; the second list sets no
            // empty view and renders nothing when empty.
            BindableLayout.SetEmptyView(aktivThemen_Layout, GetEmptyView());
            this.grid.Children.Add(aktivThemen_Layout, 0, 1);

            // SeparatorLine
            var separatorLine_Element = new SeparatorLine(noPadding: false, separatorOben: true) { Margin = new Thickness(40, 20) };
            // Datenbindung der Sichtbarkeit an das ViewModel
            separatorLine_Element.SetBinding(IsVisibleProperty, "Model.ShowAlleMeineGebiete");
            // Row 2 is shared with titel2, added to the same cell below; both bind IsVisible to
            // the same flag, so they show and hide together.
            this.grid.Children.Add(separatorLine_Element, 0, 2);

            // Titel für "Alle Gebiete"
            Label titel2 = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = BueffelnHelper.GetStyle().DefaultTextColor,
                FontSize = Fonts.DefaultFontSize,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 41, 0, 15),
                Text = BueffelnHelper.Translate("MeineGebieteView_Titel2")
            };
            titel2.SetBinding(IsVisibleProperty, "Model.ShowAlleMeineGebiete");
            // Placed in the separator's cell rather than a row of its own; the 41 top margin keeps
            // its text clear of the line.
            this.grid.Children.Add(titel2, 0, 2);

            // Data Template für "Alle Gebiete" Themen
            DataTemplate inaktivThemen_DataTemplate = new DataTemplate(() =>
            {
                var item = new MeineGebieteElement();
                item.SetBinding(MeineGebieteElement.TextProperty, "Text");
                item.SetBinding(MeineGebieteElement.IconProperty, "Icon");
                item.SetBinding(MeineGebieteElement.IsAktivProperty, "IsAktiv");
                item.SetBinding(MeineGebieteElement.IsExpandedProperty, "IsExpanded");
                item.SetBinding(MeineGebieteElement.FrameBackgroundColorProperty, "FrameBackgroundColor");
                item.SetBinding(MeineGebieteElement.FrameTextColorProperty, "FrameTextColor");
                // Here a tap adds the topic to the active list; no bookmark command is bound for
                // these entries.
                item.SetBinding(MeineGebieteElement.TapCommandProperty, new Binding("AddAktivesThemaCommand", source: this.viewModel));

                return item;
            });

            // Container der "Alle Gebiete" Themen
            var inaktivThemen_Layout = new StackLayout { IsVisible = true, Spacing = 0, Margin = new Thickness(40, 0) };
            // Datenbindung der Sichtbarkeit an das ViewModel
            inaktivThemen_Layout.SetBinding(IsVisibleProperty, "Model.ShowAlleMeineGebiete");
            // Data Source für "Alle Gebiete" Themen
            BindableLayout.SetItemsSource(inaktivThemen_Layout, this.viewModel.Model.ThemenListAlleGebiete);
            BindableLayout.SetItemTemplate(inaktivThemen_Layout, inaktivThemen_DataTemplate);

            this.grid.Children.Add(inaktivThemen_Layout, 0, 3);

            // MehrEntdeckenButton
            // Weiterer Button zum Mehr entdecken über die Erfüllung der Aktiven Themengebiete hinaus
            var mehrEntdeckenButton = new RoundedButton
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Text = BueffelnHelper.Translate("MeineGebieteView_MehrEntdecken"),
                Margin = new Thickness(40, 30, 40, 15)
            };
            // Resolved against the page's BindingContext, the view model, not against a list item.
            mehrEntdeckenButton.SetBinding(RoundedButton.CommandProperty, "MehrEntdeckenCommand");
            this.grid.Children.Add(mehrEntdeckenButton, 0, 4);

            // Rückgabe der vollständigen View
            return this.grid;
        }

        /// <summary>
        /// Delegates to the base class with the root grid as target, which is the start of the
        /// content; GetContent must have built grid before this is called.
        /// </summary>
        public async Task ScrollToTopAsync()
        {
            await base.ScrollToAsync(this.grid);
        }

        /// <summary>
        /// Builds the placeholder for an empty active list: an image in a fixed 150-high row above
        /// a Star row holding the message.
        /// </summary>
        private Grid GetEmptyView()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = 150 });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            grid.Margin = 5;

            var image = new BueffelnImage
            {
                Margin = 10,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Themenauswahl.Bueffel_fragezeichen.png")
            };

            var textLabel = new Label
            {
                Text = "Es wurde noch kein Lerngebiet heruntergeladen.",
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            grid.Children.Add(image, 0, 0);
            grid.Children.Add(textLabel, 0, 1);

            return grid;
        }

        #endregion Methods
    }
}

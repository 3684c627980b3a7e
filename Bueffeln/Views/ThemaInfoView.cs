/*
 * Builds a topic detail panel: a six-row grid holding a progress bar, a start button, a buy
 * button, a chapter selection area and a description, all bound to a ThemaInfoViewModel created
 * for this view. Which parent opened the view, read from CalledFromConnector, decides the top
 * margin, whether the header menu and background image are set up, and whether the start button
 * exists. Row 4 stays empty until SetKapitelAuswahlContent fills it, so the view model must call
 * that method once its current topic is known.
 */
using System.Collections.Generic;
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.Dtos.Gui;
using Bueffeln.ViewModel;
using Xamarin.Forms;

namespace Bueffeln.Views
{
    public class ThemaInfoView : ViewBase
    {
        #region Controls
        /// <summary>
        /// Bound to the model's progress visibility, text and percentage; sits in row 1.
        /// </summary>
        protected BueffelnProgressBar progressBar;
        protected Grid layout;
        /// <summary>
        /// Holds the grid currently in row 4, so a later call can remove it before adding the new
        /// one.
        /// </summary>
        protected Grid kapitelAuswahlGrid;
        #endregion

        #region ViewModels
        /// <summary>
        /// The binding context of the whole view, so every path such as "Model.ButtonText" or
        /// "StartCommand" resolves against this object.
        /// </summary>
        protected ThemaInfoViewModel viewModel;
        #endregion


        #region Construction

        public ThemaInfoView()
        {
            // The view model is created before any control, because the bindings set below need
            // BindingContext in place.
            viewModel = new ThemaInfoViewModel(this);
            BindingContext = viewModel;
            Padding = 0;
            IsClippedToBounds = true;
            VerticalOptions = LayoutOptions.Start;
            HorizontalOptions = LayoutOptions.CenterAndExpand;


            // Rows 0 to 4 size to their content and row 5, the description, takes the remaining
            // height; the row indices used in the Children.Add calls below depend on this order.
            layout = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Star},

                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            // Its top corners are rounded and its -10 top margin pulls it up over the edge of the
            // grid, so the panel seems to begin with a rounded lip above the background image. It
            // is only added in the default case.
            var backgroundGerundetView = new BoxView()
            {
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                CornerRadius = new CornerRadius(10, 10, 0, 0),
                HeightRequest = 20,
                Margin = new Thickness(0, -10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // The parent that opened this view decides the layout; each case sets layout.Margin
            // differently.
            var calledFrom = CalledFromConnector.GetCalledFrom(nameof(ThemaInfoView));

            switch (calledFrom)
            {
                // Both overview parents only get a 10 unit top gap and no header handling.
                case CalledFrom.Uebersicht:
                case CalledFrom.UebersichtStationView:
                    {
                        layout.Margin = new Thickness(0, 10, 0, 0);
                        break;
                    }

                // Inside a modal detail view the grid starts flush at the top.
                case CalledFrom.ModalDetailView:
                    {
                        layout.Margin = new Thickness(0, 0, 0, 0);
                        break;
                    }

                default:
                    {
                        // Every other parent gets a header menu: the impressum info button when
                        // coming from the topic selection or from no parent, a back button
                        // otherwise.
                        var menuHeaderContent = GetMenuHeaderContent();

                        if(calledFrom == CalledFrom.ThemenAuswahl || calledFrom == CalledFrom.Leer)
                        {
                            menuHeaderContent.MenuType = MenuType.Impressum;
                            menuHeaderContent.IsInfoButtonVisible = true;
                            menuHeaderContent.InfoButtonIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_impressum_selected.png");
                            menuHeaderContent.InfoButtonAction = () =>
                            {
                                // The legal view is told it was opened from inside a topic before
                                // the overlay event is raised, so it can read that origin when it
                                // is built.
                                CalledFromConnector.SetCalledFrom(nameof(RechtlichesView), CalledFrom.ThemaInside);
                                OverlayHelper.ThrowShowOverlayCalledEvent(nameof(RechtlichesView));
                            };
                        }
                        else
                        {
                            menuHeaderContent.MenuType = MenuType.Zurueck;
                        }


                        #region SpecialCode

                        // The 150 unit top margin leaves room for the bound background image to
                        // show above the rounded panel.
                        layout.Margin = new Thickness(0, 150, 0, 0);
                        layout.Children.Add(backgroundGerundetView, 0, 0);

                        SetBinding(BackgroundImageSourceProperty, new Binding("Model.BueffelImage"));

                        // The header is made transparent so the background image shows through it
                        // as well.
                        SetHeaderTransparent();
                        #endregion

                        break;
                    }
            }

            progressBar = new BueffelnProgressBar()
            {
                Margin = new Thickness(0, 0, 0, 15)
            };

            progressBar.SetBinding(VisualElement.IsVisibleProperty, new Binding("Model.ProgressBarVisible"));
            progressBar.SetBinding(BueffelnProgressBar.ProgressTextProperty, new Binding("Model.ProgressText"));
            progressBar.SetBinding(BueffelnProgressBar.PercentProgressProperty, new Binding("Model.PercentProgress"));

            layout.Children.Add(progressBar, 0, 1);

            // In the station overview no start button is created, so row 2 stays empty and
            // collapses to zero height.
            if (calledFrom != CalledFrom.UebersichtStationView)
            {
                //Start Thema Button
                var startButton = new RoundedButton()
                {
                    Margin = new Thickness(20, 0, 20, 15)
                };

                // The command is bound straight to the view model, while text, lock state and
                // visibility come from its Model.
                startButton.SetBinding(RoundedButton.CommandProperty, new Binding("StartCommand"));
                startButton.SetBinding(RoundedButton.TextProperty, new Binding("Model.ButtonText"));
                startButton.SetBinding(RoundedButton.IsLockedProperty, new Binding("Model.ButtonLock"));
                startButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Model.ButtonVisible"));

                layout.Children.Add(startButton, 0, 2);
            }

            //Start Kaufen Button
            var buyButton = new RoundedButton()
            {
                Margin = new Thickness(20, 0, 20, 0),
                PressType = RoundedButton.ButtonPress.Timer
            };

            buyButton.SetBinding(RoundedButton.CommandProperty, new Binding("KaufenCommand"));
            buyButton.SetBinding(RoundedButton.TextProperty, new Binding("Model.KaufenLabelText"));
            buyButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Model.KaufenButtonVisible"));

            // Row 3 for buying; row 4 is left free for the chapter selection grid added by
            // SetKapitelAuswahlContent.
            layout.Children.Add(buyButton, 0, 3);

            //Inhalt Beschreibung
            var beschreibungLabel = new Label()
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize,
                Margin = new Thickness(20, 10)
            };

            beschreibungLabel.SetBinding(Label.TextProperty, new Binding("Model.Beschreibung"));
            layout.Children.Add(beschreibungLabel, 0, 5);

            var activityIndicator = new BueffelnActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The same flag drives visibility and spinning, so the indicator shows only while
            // Model.SetCurrentThema is true.
            activityIndicator.SetBinding(BueffelnActivityIndicator.IsVisibleProperty, "Model.SetCurrentThema");
            activityIndicator.SetBinding(BueffelnActivityIndicator.IsRunningProperty, "Model.SetCurrentThema");

            // Added last, so it is drawn above the controls added before it.
            layout.AddChild(activityIndicator, 0, 0, 6, 1);

            Content = layout;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the chapter selection in row 4 with one fitting the view model's current topic;
        /// safe to call repeatedly.
        /// </summary>
        public void SetKapitelAuswahlContent()
        {
            // The work is posted to the main thread because it changes the children of the layout.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Without this removal, each call would stack another grid in row 4.
                if (kapitelAuswahlGrid != null)
                {
                    layout.Children.Remove(kapitelAuswahlGrid);
                }

                var currentThema = viewModel.CurrentThema;

                // The helper is looked up for the specific topic; its grid is used only when the
                // topic is non-null and the helper reports a chapter selection.
                if (currentThema != null && BueffelnHelper.GetService<IGuiKapitelAuswahlHelper>(currentThema).HasKapitelauswahl(currentThema))
                {
                    kapitelAuswahlGrid = BueffelnHelper.GetService<IGuiKapitelAuswahlHelper>(currentThema).LoadKapitelauswahl(currentThema);
                }
                else
                {
                    // An empty grid keeps kapitelAuswahlGrid non-null, so the next call still has
                    // something to remove.
                    kapitelAuswahlGrid = new Grid();
                }

                layout.Children.Add(kapitelAuswahlGrid, 0, 4);
            });
        }

        #endregion
    }
}

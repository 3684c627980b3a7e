/*
 * Builds the topic screen as one eight-row grid placed inside a background-image control, and
 * binds every part of it to the view model created in the constructor. From top to bottom the rows
 * hold a spacer, a progress bar, a purchase row, an optional restore-purchase row, optional
 * extension content, a hidden expand button, collapsible extension content and a description text.
 * Subclasses fill the extension rows through the virtual Load methods; rows left empty are
 * collapsed to zero height. A right swipe anywhere on the screen raises the menu's back-button
 * event.
 */
using Bueffeln.Controls;
using Bueffeln.Menu;
using Bueffeln.ViewModel;
using Xamarin.Forms;

namespace Bueffeln.Views
{
    public class ThemaView : ViewBase
    {
        protected AccordionItemHeaderButton extensionButton;
        
        protected Grid layout;
        /// <summary>
        /// Assigned only when the ViewReloader runs its LoadView delegate; the expand handler
        /// toggles its visibility together with the height of row rowIndexExtensionContent.
        /// </summary>
        Grid extensionExpandGrid;

        protected BueffelnProgressBar progressBar;

        protected ThemaViewModel viewModel;

        /// <summary>
        /// Grid row of the collapsible extension content, set to 6 in the constructor;
        /// extensionButton_Clicked resizes exactly this row, so both must stay in step with the row
        /// definitions.
        /// </summary>
        int rowIndexExtensionContent;

        public ThemaView()
        {
            // Runs before the view model exists, so the header reads the topic straight from
            // IThemaAccess rather than through bindings.
            SetHeaderContent();

            // Virtual call from the constructor: an override runs before the derived class's
            // constructor body, so it cannot rely on fields that body sets.
            viewModel = GetViewModel();
            BindingContext = viewModel;

            var hauptView = new BackgroundImageViewControl();
            hauptView.SetBinding(BackgroundImageViewControl.ButtonTextProperty, "Model.ButtonText");
            hauptView.SetBinding(BackgroundImageViewControl.StartCommandProperty, "StartCommand"); 
            hauptView.SetBinding(BackgroundImageViewControl.IsButtonEnabledProperty, "Model.IsStartCommandButtonEnabled");

            #region layout

            // Row indices used below: 0 fixed 15 spacer, 1 progress bar, 2 purchase row, 3 restore
            // row, 4 extension content, 5 expand button, 6 expandable content (starts at 0
            // height), 7 description taking the remaining space.
            layout = new Grid
            {

                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 15 },

                    new RowDefinition { Height = GridLength.Auto },
                
                    new RowDefinition { Height = 50 }, 
                    new RowDefinition { Height = 50 }, 
                    new RowDefinition { Height = 50 }, 

                    new RowDefinition { Height = GridLength.Auto },  //Extension
                    new RowDefinition{ Height = 0 },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }   //Beschreibungstext
                },

                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},

                }
            };

            progressBar = new BueffelnProgressBar();
            progressBar.SetBinding(BueffelnProgressBar.IsVisibleProperty, "Model.ProgressBarVisible");
            progressBar.SetBinding(BueffelnProgressBar.ProgressTextProperty, "Model.ProgressText");
            progressBar.SetBinding(BueffelnProgressBar.PercentProgressProperty, "Model.PercentProgress");
            // Row 1 is Auto-sized, so its height follows the bar's measured size rather than a
            // fixed value.
            layout.Children.Add(progressBar, 0, 1);

            var botttomLine = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor"),
                VerticalOptions = LayoutOptions.Start,
            };
            // Four children share row 2 and are told apart only by alignment: this line sits at
            // the top, the closing line at the bottom, one label on the left and one on the right.
            layout.Children.Add(botttomLine, 0, 2);

            
            // The left label's text is chosen once at construction from
            // InAppKaufeSynchronisieren(); only the right label follows the model afterwards.
            var progress = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Fonts.DefaultFontSize,
                Text = BueffelnHelper.GetService<IConfigurationHandler>().InAppKaufeSynchronisieren() ? BueffelnHelper.Translate("ThemaView_Vollversion") : BueffelnHelper.Translate("ThemaView_AppVollversion"),
                Margin = new Thickness(20, 0, 0, 0),
            };
            layout.Children.Add(progress, 0, 2);
            
            var version = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                FontSize = Fonts.DefaultFontSize,
                Margin = new Thickness(0, 0, 20, 0),
                BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultBackgroundColor")

            };
            version.SetBinding(Label.TextProperty, "Model.KaufenLabelText");
            version.SetBinding(Label.TextColorProperty, "Model.KaufenLabelTextColor");
            layout.Children.Add(version, 0, 2);

            var tapGestureRecognizer = new TapGestureRecognizer();
            version.GestureRecognizers.Add(tapGestureRecognizer);
            // Tapping the right label runs the view model's KaufenCommand.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "KaufenCommand");
            
            var botttomLine2 = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor"),
                VerticalOptions = LayoutOptions.End,
            };
            layout.Children.Add(botttomLine2, 0, 2);

            // The restore row is only built for the Android store; on any other store row 3 is
            // shrunk from 50 to 0 so it leaves no gap.
            if (BueffelnHelper.GetService<IConfigurationHandler>().GetStoreName() == Store.Android)
            {
                var restore = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = Fonts.DefaultFontSize,
                    Margin = new Thickness(0, 0, 0, 0),
                    Text = BueffelnHelper.Translate("ThemaView_Kauf_wiederherstellen")
                };
                layout.Children.Add(restore, 0, 3);
                var tapGestureRecognizer2 = new TapGestureRecognizer();
                restore.GestureRecognizers.Add(tapGestureRecognizer2);
                tapGestureRecognizer2.SetBinding(TapGestureRecognizer.CommandProperty, "RestoreCommand");

                var b = new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor"),
                    VerticalOptions = LayoutOptions.End,
                };
                layout.Children.Add(b, 0, 3);
            }
            else
            {
                layout.RowDefinitions[3].Height = 0;
            }
            
            var extensionView = LoadExtensionContent();
            // Must match the Auto row reserved for extension content; with no content that row is
            // set to 0.
            var rowNumber = 4; 
            if (extensionView!=null)
            {
                layout.Children.Add(extensionView,0,rowNumber);

                var squareView = new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor"),
                    VerticalOptions = LayoutOptions.End,
                };
                layout.Children.Add(squareView, 0, rowNumber);
            }
            else
            {
                layout.RowDefinitions[rowNumber].Height = 0;
            }

            // Hidden by default; its ExpandCommand passes a bool to extensionButton_Clicked, which
            // opens or closes row 6.
            extensionButton = new AccordionItemHeaderButton
            {
                HeaderText = "Extension",
                IsVisible = false,
                ExpandCommand = new Command(this.extensionButton_Clicked)
            };
            layout.Children.Add(extensionButton, 0, 5);

                // Hosts whatever LoadExtensionExpandContent returns; its Refresh is bound to
                // Model.DownloadFinished, so the content is built through the same delegate that
                // also stores it in extensionExpandGrid.
                var stackExtensionGroup = new ViewReloader();
                stackExtensionGroup.SetBinding(ViewReloader.RefreshProperty, "Model.DownloadFinished");
                stackExtensionGroup.LoadView = () =>
                {
                    extensionExpandGrid = LoadExtensionExpandContent();
                    return extensionExpandGrid;
                };
                rowIndexExtensionContent = 6;
                layout.Children.Add(stackExtensionGroup, 0, rowIndexExtensionContent);

            //hier kommt der lange text
            var desc = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Fonts.SmallFontSize,
                Margin = new Thickness(20, 10, 20, 15),
            };
            desc.SetBinding(Label.TextProperty, "Model.Beschreibung");
            // Row 7 is star-sized, so the description takes whatever height the rows above leave.
            layout.Children.Add(desc, 0, 7);

            #endregion
            
            hauptView.SetContent(layout);


            #region swipeGestD

            // Both platforms use a right swipe that raises the back-button event; on iOS it is
            // attached to the whole control, elsewhere to its LayoutGrid.
            if ("iOS" == Device.RuntimePlatform)
            {
                var gest = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
                gest.Swiped += (s, e) =>
                {
                    MenuHelper.ThrowBackButtonCalledEvent();
                };
                hauptView.GestureRecognizers.Add(gest);
            }
            else
            {
                var gest = new SwipeGestureRecognizer
                {
                    Direction = SwipeDirection.Right
                };
                gest.Swiped += (s, e) =>
                {
                    MenuHelper.ThrowBackButtonCalledEvent();
                };
                hauptView.LayoutGrid.GestureRecognizers.Add(gest);
            }
            #endregion

            Content = hauptView;
        }

        void SetHeaderContent()
        {
            var mc = GetMenuHeaderContent();
            SetHeaderTransparent();

            // The header text is replaced only when the topic has a non-empty obj_id; otherwise
            // the existing header text is kept.
            var th = BueffelnHelper.GetService<IThemaAccess>().GetThema(false);
            if (!string.IsNullOrEmpty(th.obj_id))
            {
                mc.HeaderText = th.Bezeichnung;
            }

            // The menu type depends on which screen opened this view: Shared or Notifications give
            // Classic, KategorieView gives AppHeader, any other caller leaves the type unchanged.
            if (Connectoren.CalledFromConnector.GetCalledFrom("ThemaView") == CalledFrom.Shared || 
                Connectoren.CalledFromConnector.GetCalledFrom("ThemaView") == CalledFrom.Notifications)
            {
                mc.MenuType = MenuType.Classic;
            }
            else if (Connectoren.CalledFromConnector.GetCalledFrom("ThemaView") == CalledFrom.KategorieView)
            {
                mc.MenuType = MenuType.AppHeader;
            }
        }

        /// <summary>
        /// Override to supply a derived view model; the bindings above expect it to expose Model,
        /// StartCommand, KaufenCommand and RestoreCommand.
        /// </summary>
        protected virtual ThemaViewModel GetViewModel() => new ThemaViewModel(this);
        
        /// <summary>
        /// Returning null collapses row 4; a non-null view is placed there with a separator line at
        /// its bottom.
        /// </summary>
        protected virtual View LoadExtensionContent() => null;
        protected virtual Grid LoadExtensionExpandContent() => null;

        /// <summary>
        /// Only a bool argument has an effect: true sizes row 6 to its content and shows the grid,
        /// false sets the row to 0 and hides it; any other argument is ignored.
        /// </summary>
        void extensionButton_Clicked(object obj)
        {
            if (obj is bool boolean)
            {
                if (boolean)
                {
                    layout.RowDefinitions[rowIndexExtensionContent].Height = GridLength.Auto;
                    extensionExpandGrid.IsVisible = true;
                }
                else
                {
                    layout.RowDefinitions[rowIndexExtensionContent].Height = 0;
                    extensionExpandGrid.IsVisible = false;
                }
            }
        }
    }
}

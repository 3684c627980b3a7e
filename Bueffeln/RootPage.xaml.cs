/*
 * Builds the app's root page as a single grid that stacks the main content, an overlay layer, a
 * dimming menu background, a slide-in menu and a toast in the same cell, with an extra bottom
 * strip for iOS devices with a notch. The constructor points the static MenuHelper and
 * OverlayHelper delegates at this page's handlers, so menu and overlay requests from elsewhere
 * land here. Overlays are kept in a list with the newest at index 0: showing one inserts at the
 * front, and hiding one removes it and then either makes the next one current or hides the layer.
 * The menu opens and closes by sliding its grid and toggling its visibility, and the first size
 * change moves it off screen once the width is known.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Menu;
using Bueffeln.Model;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Bueffeln.Interfaces;
using Bueffeln.Dtos;
using Bueffeln.Controls;
using Bueffeln.Views;
using Bueffeln.Overlays;

namespace Bueffeln
{
    public class RootPage : ContentPage
    {
        /// <summary>
        /// Set to false in the constructor and to true by the first SizeChanged; until then the
        /// menu and overlay have not been placed off screen.
        /// </summary>
        public static bool PageLoaded { get; set; }
        /// <summary>
        /// Open overlays, newest first; index 0 is the one GetCurrentView returns and the one made
        /// current after another is hidden.
        /// </summary>
        private List<ContentViewSelector> currentOverlays = new List<ContentViewSelector>();
        private Grid menu;
        private ContentViewSelector menuView;
        private Grid menuBackground;
        private Grid overlay;
        private MainPage content;
        private const int menuAnimationDuration = 250;
        /// <summary>
        /// Time of the last back press that showed the exit warning; it starts at
        /// DateTime.MinValue, so the first press always warns.
        /// </summary>
        private DateTime lastBackbuttonPress;
        private Grid grid;
        /// <summary>
        /// Static so that the static ShowToast can reach it; each new RootPage replaces it.
        /// </summary>
        private static Toast toast;

        public RootPage()
        {
            // Reset so that the next SizeChanged runs the one-time placement of the menu and
            // overlay.
            PageLoaded = false;
            On<iOS>().SetUseSafeArea(false);
            // Every MenuHelper call now targets this instance; constructing another RootPage
            // overwrites these delegates.
            MenuHelper.MenuButtonCalled = this.MenuHelper_MenuButtonCalled;
            MenuHelper.MenuItemCalled = this.MenuHelper_MenuItemCalled;
            MenuHelper.HideMenuCalled = this.MenuHelper_HideMenuCalled;
            MenuHelper.BackButtonCalled = this.MenuHelper_BackButtonCalled;
            MenuHelper.ReturnButtonCalled = this.MenuHelper_ReturnButtonCalled;
            MenuHelper.GetCurrentView = this.GetCurrentView;
            // A freshly built root page starts with no current question.
            CurrentStateHandler.CurrentState.CurrentFrageId = null;
            FrageModel.CurrentFrageModel = null;
            
            // Initialize content
            this.grid = new Grid()
            {
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Define 2 rows and 1 columns.
            this.grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // The second row is 20 units high only on iOS devices with a notch, otherwise 0; the
            // header-coloured grid below fills it.
            this.grid.RowDefinitions.Add(new RowDefinition { Height = (Device.RuntimePlatform == Device.iOS) && DeviceInformationHandler.DeviceInformation.HasNotch ? 20 : 0 });
            this.grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            this.grid.RowSpacing = 0;

            this.grid.Children.Add(new Grid()
            {
                BackgroundColor = BueffelnHelper.GetStyle().HeaderColor
            }, 0, 1);

            this.content = new MainPage();
            App.CurrentMainPage = this.content;
            // When the main content switches views, OnContentWasSet closes the menu if it is open.
            this.content.Content.ContentViewSelected += OnContentWasSet;
            this.grid.Children.Add(this.content, 0, 0);

            this.overlay = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            this.overlay.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            this.overlay.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            this.overlay.RowSpacing = 0;
            this.overlay.IsVisible = false;
            // Later children in the same cell draw above earlier ones, so the adding order stacks
            // content, overlay, menu background, menu and toast from bottom to top.
            this.grid.Children.Add(this.overlay, 0, 0);

            this.menuBackground = new Grid()
            {
                BackgroundColor = BueffelnHelper.GetStyle().OverlayBackgroundColor,
                IsVisible = false
            };
            this.grid.Children.Add(this.menuBackground, 0, 0);
            this.menu = new Grid();
            var swipeGestureRecognizer = new PanGestureRecognizer();
            this.menu.GestureRecognizers.Add(swipeGestureRecognizer);
            this.menuView = new ContentViewSelector(true, false) { Key = "MenuView" };
            this.menu.Children.Add(this.menuView);
            this.grid.Children.Add(this.menu, 0, 0);
            toast = new Toast();
            this.grid.Children.Add(toast, 0, 0);
            
            OverlayHelper.ShowOverlayCalled = this.OverlayHelper_ShowOverlayCalled;
            OverlayHelper.HideOverlayCalled = this.OverlayHelper_HideOverlayCalled;
            // Overlay state is read from the layer's visibility, not from the list count.
            OverlayHelper.IsOverlayOpen = () =>
            {
                return this.overlay.IsVisible;
            };
            this.SizeChanged += this.RootPage_SizeChanged;

            BueffelnHelper.GetService<IGuiDebugHelper>(true).ScreenshotElement = this.grid;
            this.Content = this.grid;
           
            this.lastBackbuttonPress = new DateTime();
        }

        /// <summary>
        /// On Android it first waits for the new view to initialise, for at most about 300 ms,
        /// before sliding the menu away; on other platforms it hides the menu at once.
        /// </summary>
        private async void OnContentWasSet(object sender, EventArgs e)
        {
            if (this.menu.IsVisible)
            {
                if(Device.RuntimePlatform == Device.Android)
                {
                    await this.WaitTillViewIsInitialized(sender as ContentViewSelector);
                }
                await this.HideMenu();
            }
        }
                
        /// <summary>
        /// Returns the view the user sees, checked in this order: menu, newest overlay, main
        /// content. Content that is not a ViewBase makes the cast fail, and the exception is
        /// rethrown with the class name of the overlay or content in the message.
        /// </summary>
        private ViewBase GetCurrentView()
        {
            try
            {
                if (this.menu.IsVisible)
                {
                    return (ViewBase)this.menuView.Content;
                }
                else if (this.overlay.IsVisible)
                {
                    return (ViewBase)this.currentOverlays.First().Content;
                }
                else
                {
                    return (ViewBase)this.content.Content.Content;
                }
            }
            catch(InvalidCastException e)
            {
                string className = "";
                if (this.overlay.IsVisible)
                {
                    className = this.currentOverlays.First().Content.GetType().Name;
                }
                else
                {
                    className = this.content.Content.Content.GetType().Name;
                }
                throw new InvalidCastException(className + " is not a subtype from ViewBase" , e);
            }
        }

        /// <summary>
        /// Polls ViewInitialized up to 10 times with 25 ms between checks, so for at most about 250
        /// ms, and then always waits another 50 ms. If the selector or its content is null, or the
        /// content is not a ViewBase, the access throws and polling stops, but the final 50 ms
        /// delay still runs.
        /// </summary>
        private async Task WaitTillViewIsInitialized(ContentViewSelector contentViewSelector)
        {
            try
            {
                var contentView = contentViewSelector.Content as ViewBase;
                for (int i = 0; i < 10; i++)
                {
                    if (contentView.ViewInitialized)
                    {
                        break;
                    }
                    await Task.Delay(25);
                }
            }
            catch(Exception)
            {;}
            await Task.Delay(50);
        }

        public static void ShowToast(string text, int durationInSec = 1)
        {
            // The margin keeps the toast below the header only when the header reports
            // ShowMenuHeader as true; a null header content counts as false and gives a zero
            // margin.
            Device.BeginInvokeOnMainThread(() => 
            {
                if (MenuHelper.GetHeaderContent()?.ShowMenuHeader != true)
                {
                    toast.Margin = new Thickness(0);
                }
                else
                {
                    double headerHeight = BueffelnHelper.GetStyle().HeaderHeight;
                    toast.Margin = new Thickness(0, headerHeight, 0, 0);
                }
            });
            // The display runs on a thread-pool task that is not awaited, so ShowToast returns at
            // once; it is queued separately from the margin update above.
            Task.Run(async () =>
            {
                await toast.ShowToastAsync(text, durationInSec);
            });
        }

        /// <summary>
        /// Always returns true, so the platform never handles back itself. With the menu open, back
        /// in PruefungView with no overlay runs the exam-end action instead of closing the menu.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (this.menu.IsVisible)
            {
                if (App.MainPageModel.ViewKey == "PruefungView" && !overlay.IsVisible)
                {
                    PruefungViewModelConnector.PruefungBeendenAction?.Invoke(true);
                }
                else
                {
                    MenuHelper.ThrowHideMenuCalledEvent();
                }
            }
            else
            {
                // With a back-button header, except in ThemenAuswahlView, the press is swallowed
                // and nothing happens.
                if (MenuHelper.GetHeaderContent()?.MenuType == MenuType.BACKBUTTON && App.MainPageModel.ViewKey != "ThemenAuswahlView")
                {
                    return true;
                }
                else if (this.overlay.IsVisible)
                {
                    // A progress overlay cannot be dismissed with back.
                    if (OverlayHelper.CurrentViewKey == "ProgressOverlay")
                    {
                        return true;
                    }
                    else if(OverlayHelper.CurrentViewKey == "FrageDetailView")
                    {
                        OverlayHelper.ThrowHideOverlayCalledEvent();
                    }
                    else
                    {
                        OverlayHelper.ThrowHideOverlayCalledEvent();
                    }
                }
                else if (App.MainPageModel == null || App.MainPageModel.ViewKey == "StartView" || App.MainPageModel.ViewKey == "RegisterView" || App.MainPageModel.ViewKey == "ThemenAuswahlView" || App.MainPageModel.ViewKey == "LoginView" || App.MainPageModel.ViewKey == "ThemenHinzufuegenView" || App.MainPageModel.ViewKey == "PwVergessenView")
                {
                    // Exit needs a double press on top-level views. A press more than 2 seconds
                    // after the last warning records the time and shows the warning for 2 seconds,
                    // and a press within 2 seconds closes the app. Example: a warning at 10.0 s
                    // followed by a press at 11.5 s (1.5 s later) exits; a press at 13.0 s instead
                    // warns again.
                    int delay = 2;
                    if ((DateTime.Now - this.lastBackbuttonPress).TotalSeconds > delay)
                    {
                        this.lastBackbuttonPress = DateTime.Now;
                        ShowToast(BueffelnHelper.Translate("DoubleTapExitWarning"), delay);
                    }
                    else
                    {
                        BueffelnHelper.GetService<IApplicationHandler>(true).CloseApplication();
                    }
                }
                else
                {
                    // On all other views, back navigation is handed to the platform back-button
                    // helper.
                    BueffelnHelper.GetService<IGuiBackButtonHelper>(true).OnBackButtonPressed();
                }
            }
            return true;
        }
        
        /// <summary>
        /// Removes the first list entry whose key matches viewKey, or the newest overlay when
        /// viewKey is null or empty, and disposes its content if that is an OverlayBase. When the
        /// last overlay is gone, the layer is moved left and hidden; otherwise the new front
        /// overlay becomes current in CurrentStateHandler and OverlayHelper. actionAfterHide runs
        /// in every case, even when nothing matched, and MenuHelper_MenuItemCalled depends on that
        /// to switch views.
        /// </summary>
        private void OverlayHelper_HideOverlayCalled(Action actionAfterHide = null, string viewKey = null)
        {
            var currentOverlay = currentOverlays.FirstOrDefault((a) => string.IsNullOrEmpty(viewKey) || a.Key == viewKey);
            if (currentOverlay != null)
            {
                this.overlay.Children.Remove(currentOverlay);
                currentOverlays.Remove(currentOverlay);

                if (currentOverlay.Content is OverlayBase overlayBase)
                {
                    overlayBase.Dispose();
                }

                if (this.overlay.IsVisible && currentOverlays.Count == 0)
                {
                    this.overlay.TranslationX = BueffelnHelper.OnPlatform(-this.Width, -this.Width, -1);
                    this.overlay.IsVisible = false;
                    CurrentStateHandler.CurrentState.IsOverlayOpen = false;
                }
                else if (currentOverlays.Count > 0)
                {
                    currentOverlay = currentOverlays.First();
                    CurrentStateHandler.CurrentState.OverlayViewKey = currentOverlay.Key;
                    CurrentStateHandler.CurrentState.IsOverlayOpen = true;
                    CurrentStateHandler.SetLastViewKey(currentOverlay.Key);
                    OverlayHelper.CurrentViewKey = currentOverlay.Key;
                }
            }
            else
            {
                CurrentStateHandler.CurrentState.IsOverlayOpen = false;
            }

            if (actionAfterHide != null)
            {
                actionAfterHide();
            }
        }

        /// <summary>
        /// Records the key as the current state, shows the layer at TranslationX 0 if it was
        /// hidden, and stacks a new selector on top. Inserting at index 0 keeps the list
        /// newest-first, while Children.Add draws the new overlay above the older ones. The same
        /// key can be open twice, and hiding by key then removes the newer one.
        /// </summary>
        private void OverlayHelper_ShowOverlayCalled(string viewKey)
        {
            CurrentStateHandler.CurrentState.OverlayViewKey = viewKey;
            CurrentStateHandler.CurrentState.IsOverlayOpen = true;
            CurrentStateHandler.SetLastViewKey(viewKey);
            if (!this.overlay.IsVisible)
            {
                this.overlay.IsVisible = true;
                this.overlay.TranslationX = 0;
            }
            var contentView = new ContentViewSelector(true, false) { Key = viewKey };
            this.currentOverlays.Insert(0, contentView);
            this.overlay.Children.Add(contentView);
        }

        /// <summary>
        /// The first call parks the menu and overlay off screen now that the width is known, and
        /// checks for a catalogue update when a sync token is set. Later calls re-place the menu
        /// for the new width: at 0 when it is open, otherwise one width to the left when it can
        /// animate, or at TranslationX = Width when it cannot. A duration of 0 makes TranslateTo an
        /// instant move.
        /// </summary>
        private async void RootPage_SizeChanged(object sender, EventArgs e)
        {
            if (!PageLoaded)
            {
                if (DeviceInformationHandler.DeviceInformation.CanAnimateMenu)
                {
                    await this.menu.TranslateTo(-this.Width, 0, 0);
                    this.menu.IsVisible = false;
                }
                else
                {
                    this.menu.IsVisible = false;
                    this.menu.TranslationX = this.Width;
                }
                // Set after the awaited move, so later size changes take the else branch.
                PageLoaded = true;
                this.overlay.TranslationX = BueffelnHelper.OnPlatform((-this.Width), (-this.Width), -1);
                this.overlay.IsVisible = false;

                if (!string.IsNullOrWhiteSpace(BueffelnHelper.GetSettings().WebSyncToken))
                {
                    App.CheckFragenkatalogUpdate();
                }
            }
            else
            {
                if (this.menu.IsVisible)
                {
                    if (DeviceInformationHandler.DeviceInformation.CanAnimateMenu)
                    {
                        await this.menu.TranslateTo(0, 0, 0);
                    }
                }
                else
                {
                    if (DeviceInformationHandler.DeviceInformation.CanAnimateMenu)
                    {
                        await this.menu.TranslateTo(-this.Width, 0, 0);
                    }
                    else
                    {
                        this.menu.TranslationX = this.Width;
                    }
                }
            }            
        }

        /// <summary>
        /// Both menu callbacks go through the same handling as the hardware back button, and its
        /// return value is ignored.
        /// </summary>
        private void MenuHelper_BackButtonCalled()
        {
            this.OnBackButtonPressed();
        }

        private void MenuHelper_ReturnButtonCalled()
        {
            this.OnBackButtonPressed();
        }

        /// <summary>
        /// Choosing the view already shown reloads it only when reloadIfCurrent is set, then closes
        /// the menu. For any other view, the newest overlay is hidden first, and the header text
        /// and view key are set in the callback, which runs even when no overlay is open; this
        /// branch does not hide the menu itself.
        /// </summary>
        private async void MenuHelper_MenuItemCalled(string viewKey, string headerText, bool reloadIfCurrent = false)
        {
            if (App.MainPageModel.ViewKey == viewKey)
            {
                if (reloadIfCurrent)
                {
                    this.content.Reload();
                }
                await this.HideMenu();
            }
            else
            {
                if (viewKey == "LernenView")
                {
                    // The current question model is cleared before switching to LernenView.
                    FrageModel.CurrentFrageModel = null;
                }
                OverlayHelper.ThrowHideOverlayCalledEvent(() =>
                {
                    App.MainPageModel.HeaderText = headerText;
                    App.MainPageModel.ViewKey = viewKey;
                });
            }
        }

        private async void MenuHelper_HideMenuCalled()
        {
            await this.HideMenu();
        }

        /// <summary>
        /// Does nothing when the menu is already hidden, so it can be called from several paths
        /// without effect; IsMenuOpen is cleared only after the slide finishes.
        /// </summary>
        private async Task HideMenu()
        {
            if (this.menu.IsVisible)
            {
                await this.TranslateToContent();
                CurrentStateHandler.CurrentState.IsMenuOpen = false;
            }
        }

        /// <summary>
        /// Toggles the menu. Before opening it from FrageView or PruefungView, the user-input save
        /// action runs, and any exception from it is swallowed so that the menu still opens.
        /// </summary>
        private async void MenuHelper_MenuButtonCalled()
        {
            if (this.menu.IsVisible)
            {
                await this.HideMenu();
            }
            else
            {
                CurrentStateHandler.CurrentState.IsMenuOpen = true;
                try
                {
                    if (App.MainPageModel.ViewKey == "FrageView" || App.MainPageModel.ViewKey == "PruefungView")
                    {
                        FrageViewModelConnector.SaveUserInputAction?.Invoke();
                    }
                }
                catch { }

                await this.TranslateToMenu();
            }
        }

        /// <summary>
        /// When the menu can animate, the dimming background disappears at once, the menu slides
        /// one page width to the left over 150 ms, and only then becomes invisible. Otherwise
        /// everything is hidden at once and the menu is parked at TranslationX = Width.
        /// </summary>
        private async Task TranslateToContent()
        {
            if (DeviceInformationHandler.DeviceInformation.CanAnimateMenu)
            {
                this.menuBackground.IsVisible = false;
                await Task.WhenAll(new Task[] { this.menu.TranslateTo(-this.Width, 0, 150) });
                this.menu.IsVisible = false;
            }
            else
            {
                this.menu.IsVisible = false;
                this.menuBackground.IsVisible = false;
                this.menu.TranslationX = this.Width;
            }
        }

        /// <summary>
        /// Runs the menu's opening action first. When the menu can animate, the menu and background
        /// become visible before it slides to 0 over 150 ms; otherwise it is placed at 0 and then
        /// shown. SetActive runs after both paths, once the menu is in place.
        /// </summary>
        private async Task TranslateToMenu()
        {
            if (DeviceInformationHandler.DeviceInformation.CanAnimateMenu)
            {
                (this.menuView.Content as MenuView).OnMenuOpeningAction?.Invoke();
                this.menu.IsVisible = true;
                this.menuBackground.IsVisible = true;
                await Task.WhenAll(new Task[] { this.menu.TranslateTo(0, 0, 150) });
            }
            else
            {
                (this.menuView.Content as MenuView).OnMenuOpeningAction?.Invoke();
                this.menu.TranslationX = 0;
                this.menu.IsVisible = true;
                this.menuBackground.IsVisible = true;
            }            
            (this.menuView.Content as MenuView).SetActive();
        }
    }
}

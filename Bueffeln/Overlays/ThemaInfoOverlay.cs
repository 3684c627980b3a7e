/*
 * Shows the plugin view registered as "ThemaInfoView" in a rounded frame inside a scroll view,
 * with a header titled by the current topic's name. Its view model is initialised and wired up.
 * Closing it hides the overlay, and a change in download state switches the header between the
 * progress menu type and the normal header. A tap on the overlay also hides it.
 */
using System;
using Bueffeln.Controls;
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;
using Bueffeln.ViewModel;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Overlays
{
    internal class ThemaInfoOverlay : OverlayBase
    {
        #region Properties
        /// <summary>
        /// Reset to false at the end of every constructor, so it applies to one overlay only unless
        /// a caller sets it again.
        /// </summary>
        public static bool ShowHeader { get; set; }
        #endregion Properties

        #region Privat Properties
        private ThemaInfoView infoView;
        /// <summary>
        /// Kept so that the download callback can change the menu type later; that callback relies
        /// on LoadMenuHeaderContent having run.
        /// </summary>
        private MenuHeaderContent headerContent;
        #endregion Privat Properties

        protected override MenuHeaderContent LoadMenuHeaderContent()
        {
            headerContent = new MenuHeaderContent()
            {
                HeaderText = BueffelnHelper.GetService<IThemaAccess>().GetThema().Bezeichnung,
                MenuType = MenuType.Header,
                HeaderBackgroundColor = BueffelnHelper.GetStyle().HeaderColor,
                MenuButtonBackgroundColor = BueffelnHelper.GetStyle().HeaderColor
            };
            return headerContent;
        }

        #region Konstruktor
        public ThemaInfoOverlay()
        {
            #region Background color
            BackgroundColor = BueffelnHelper.GetStyle().OverlayBackgroundColor;
            #endregion Background color

            #region ScrollView
            ScrollView scroll = new ScrollView();
            #endregion ScrollView

            #region InfoView
            var layout = new Grid();
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // as gives null when the view is missing or of another type, and the next line then
            // throws.
            infoView = ContentViewSelector.GetPluginViewByKey("ThemaInfoView") as ThemaInfoView;
            infoView.Margin = new Thickness(6);

            // Only a ThemaInfoViewModel gets Init and the callbacks; any other binding context
            // leaves the view without them.
            if (infoView.BindingContext is ThemaInfoViewModel vm)
            {
                vm.Init();
                vm.CloseViewAction = new Action(() =>
                {
                    OverlayHelper.ThrowHideOverlayCalledEvent();
                });

                vm.DownloadStateChangingAction = new Action<bool>((isDownloading) =>
                {
                    // true shows the progress menu type; false restores the normal header.
                    headerContent.MenuType = isDownloading ? MenuType.ProgressOverlay : MenuType.Header;
                });
            }
            // Zero padding lets the view reach the rounded corners, and the margin keeps the frame
            // away from the overlay edges.
            var frame = new Frame
            {
                Content = infoView,
                HasShadow = false,
                CornerRadius = 12,
                Margin = new Thickness(20, 20, 20, 10),
                Padding = new Thickness(0, 0, 0, 0)
            };
            scroll.Content = frame;
            layout.Children.Add(scroll);
            Content = layout;
            #endregion InfoView

            // Makes the flag apply to one overlay only: the next one starts with it off.
            ShowHeader = false;
        }
        #endregion Konstruktor

        /// <summary>
        /// Unlike the base no-op, a tap on the overlay closes it after the base handler runs.
        /// </summary>
        public override void BackgroundTappedAction(object sender, EventArgs args)
        {
            base.BackgroundTappedAction(sender, args);
            OverlayHelper.ThrowHideOverlayCalledEvent();
        }
    }
}

/*
 * Shows the view registered under the key "RechtlichesView" in a dimmed overlay. Its header is
 * titled with the translated key and has no status bar. On construction and on every size change,
 * CheckIfLandscapeAndScale makes the view fill the overlay when the overlay is taller than wide.
 * In landscape nothing is changed, so after a portrait layout the view keeps filling the overlay.
 */
using System;
using Bueffeln.Controls;
using Bueffeln.Dtos.Gui;
using Xamarin.Forms;

namespace Bueffeln.Overlays
{
    public class RechtlichesViewOverlay : OverlayBase
    {
        #region Properties
        public static Action CloseLoginViewAction { get; set; }
        #endregion Properties

        #region Private Fields
        View rechtlichesView;
        #endregion Private Fields

        #region Konstruktor
        public RechtlichesViewOverlay()
        {
            BackgroundColor = BueffelnHelper.GetStyle().OverlayBackgroundColor;
            rechtlichesView = new ContentViewSelector(false, false)
            {
                Key = "RechtlichesView",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };

            CheckIfLandscapeAndScale();
            SizeChanged += SizeChangedMethode;
            Content = rechtlichesView;
        }
        #endregion Konstruktor

        /// <summary>
        /// Replaces the base header so that the title is the translated key instead of the
        /// configured default.
        /// </summary>
        protected override MenuHeaderContent LoadMenuHeaderContent()
        {
            return new MenuHeaderContent()
            {
                HeaderText = BueffelnHelper.Translate("RechtlichesView"),
                MenuType = MenuType.Background,
                HeaderBackgroundColor = BueffelnHelper.GetStyle().HeaderColor,
                MenuButtonBackgroundColor = BueffelnHelper.GetStyle().HeaderColor,
                ShowStatusBar = false
            };
        }

        private void SizeChangedMethode(object sender, EventArgs e)
        {
            CheckIfLandscapeAndScale();
        }

        /// <summary>
        /// Before the first layout both sizes are -1, so the call from the constructor leaves the
        /// view top-aligned.
        /// </summary>
        private void CheckIfLandscapeAndScale()
        {
            if (Width < Height)
            {
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                rechtlichesView.HorizontalOptions = LayoutOptions.FillAndExpand;
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                rechtlichesView.VerticalOptions = LayoutOptions.FillAndExpand;
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
            }
        }
    }
}

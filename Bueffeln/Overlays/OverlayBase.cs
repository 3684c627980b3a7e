/*
 * Common base for overlays. The constructor attaches a tap recognizer to the whole overlay that
 * calls the virtual BackgroundTappedAction; it does nothing here, and subclasses override it to
 * react to taps. LoadMenuHeaderContent supplies a default header with the configured header text
 * and style colours. SetHeaderContent hides the status bar and menu header on the current header
 * content.
 */
using System;
using Bueffeln.Dtos.Gui;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Overlays
{
    public abstract class OverlayBase : ViewBase
    {
        #region Konstruktor
        public OverlayBase()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += BackgroundTappedAction;
            GestureRecognizers.Add(tapGestureRecognizer);
        }
        #endregion Konstruktor

        #region Protected Methods
        protected override MenuHeaderContent LoadMenuHeaderContent()
        {
            return new MenuHeaderContent()
            {
                HeaderText = BueffelnHelper.GetService<IConfigurationHandler>().GetDefaultHeaderText(),
                MenuType = MenuType.Background,
                HeaderBackgroundColor = BueffelnHelper.GetStyle().HeaderColor,
                MenuButtonBackgroundColor = BueffelnHelper.GetStyle().HeaderColor
            };
        }
        #endregion Protected Methods

        #region Public Methods
        public void SetHeaderContent()
        {
            var mhc = GetMenuHeaderContent();
            mhc.ShowStatusBar = false;
            mhc.ShowMenuHeader = false;
        }

        public virtual void Dispose()
        {
        }

        public virtual void BackgroundTappedAction(object sender, EventArgs args)
        {
        }
        #endregion Public Methods
    }
}

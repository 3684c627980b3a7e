/*
 * Bindable description of the menu header: its text, whether the header and the status bar show,
 * the header and menu button background colours, callbacks for the label tap and the info button,
 * an animation time and an icon for that button, the MenuType and image, and whether the menu is
 * open. Each setter hands the value and its backing field by reference to RaisePropertyChanged of
 * DtoBase, so even the Action callbacks are swapped through it.
 */
using System;
using Xamarin.Forms;

namespace Bueffeln.Dtos.Gui
{
    public class MenuHeaderContent : DtoBase
    {
        private string headerText;
        public string HeaderText
        {
            get { return this.headerText; }
            set { RaisePropertyChanged(value, ref this.headerText); }
        }

        /// <summary>
        /// The header and status bar start visible; every other flag here starts false.
        /// </summary>
        private bool showMenuHeader = true;
        public bool ShowMenuHeader
        {
            get { return this.showMenuHeader; }
            set { RaisePropertyChanged(value, ref this.showMenuHeader); }
        }

        private bool showStatusBar = true;
        public bool ShowStatusBar
        {
            get { return this.showStatusBar; }
            set { RaisePropertyChanged(value, ref this.showStatusBar); }
        }

        /// <summary>
        /// Color is a struct, so both colours hold default(Color) until set.
        /// </summary>
        private Color headerBackgroundColor;

        public Color HeaderBackgroundColor
        {
            get { return this.headerBackgroundColor; }
            set { RaisePropertyChanged(value, ref this.headerBackgroundColor); }
        }

        private Color menuButtonBackgroundColor;

        public Color MenuButtonBackgroundColor
        {
            get { return this.menuButtonBackgroundColor; }
            set { RaisePropertyChanged(value, ref this.menuButtonBackgroundColor); }
        }

        /// <summary>
        /// Both callbacks are null until assigned, so an invoker has to check before calling them.
        /// </summary>
        private Action tapLabelAction;

        public Action TapLabelAction
        {
            get { return this.tapLabelAction; }
            set { RaisePropertyChanged(value, ref this.tapLabelAction); }
        }

        private Action infoButtonAction;
        public Action InfoButtonAction
        {
            get { return this.infoButtonAction; }
            set { RaisePropertyChanged(value, ref this.infoButtonAction); }
        }

        private int timeAnimationInfoButton;
        public int TimeAnimationInfoButton
        {
            get { return this.timeAnimationInfoButton; }
            set { RaisePropertyChanged(value, ref this.timeAnimationInfoButton); }
        }

        private bool isInfoButtonVisible;
        public bool IsInfoButtonVisible
        {
            get { return this.isInfoButtonVisible; }
            set { RaisePropertyChanged(value, ref this.isInfoButtonVisible); }
        }

        private ImageSource infoButtonIcon;
        public ImageSource InfoButtonIcon
        {
            get { return this.infoButtonIcon; }
            set { RaisePropertyChanged(value, ref this.infoButtonIcon); }
        }

        private MenuType menuType;
        public MenuType MenuType
        {
            get { return this.menuType; }
            set { RaisePropertyChanged(value, ref this.menuType); }
        }

        private ImageSource menuImage;

        public ImageSource MenuImage
        {
            get { return this.menuImage; }
            set { RaisePropertyChanged(value, ref this.menuImage); }
        }

        /// <summary>
        /// Separate from CurrentState.IsMenuOpen; nothing here links the two flags.
        /// </summary>
        private bool isMenuOpen;
        public bool IsMenuOpen
        {
            get { return this.isMenuOpen; }
            set { RaisePropertyChanged(value, ref this.isMenuOpen); }
        }


    }
}

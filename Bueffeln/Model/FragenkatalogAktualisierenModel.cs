/*
 * Holds the bindable state of a catalogue update screen: progress text, percentage and bar
 * visibility, topic and info texts with an info colour, the update button's text and its enabled
 * and locked flags, and flags for available updates, connection and update errors. It also holds
 * visibility and lock flags for a repair button and its info label, plus an iOS label flag. Every
 * setter writes through DtoBase.RaisePropertyChanged. The class has no logic, so how the flags
 * combine is left to whoever fills it.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class FragenkatalogAktualisierenModel : DtoBase
    {
        private string progressText;        
        public string ProgressText { get { return progressText; } set { RaisePropertyChanged(value, ref progressText, nameof(ProgressText)); } }

        /// <summary>
        /// The backing field is fkThemaText, but the property and the name passed to
        /// RaisePropertyChanged are ThemaText, so listeners must use ThemaText.
        /// </summary>
        private Xamarin.Forms.FormattedString fkThemaText;
        public Xamarin.Forms.FormattedString ThemaText { get { return fkThemaText; } set { RaisePropertyChanged(value, ref fkThemaText, nameof(ThemaText)); } }

        private Xamarin.Forms.FormattedString infoText;
        public Xamarin.Forms.FormattedString InfoText { get { return infoText; } set { RaisePropertyChanged(value, ref infoText, nameof(InfoText)); } }

        private Xamarin.Forms.Color infoTextColor;
        public Xamarin.Forms.Color InfoTextColor { get { return infoTextColor; } set { RaisePropertyChanged(value, ref infoTextColor, nameof(InfoTextColor)); } }


        private string updateButtonText;
        public string UpdateButtonText { get { return updateButtonText; } set { RaisePropertyChanged(value, ref updateButtonText, nameof(UpdateButtonText)); } }


        private bool progressBarVisible;
        public bool ProgressBarVisible { get { return progressBarVisible; } set { RaisePropertyChanged(value, ref progressBarVisible, nameof(ProgressBarVisible)); } }

        /// <summary>
        /// UpdateAvailable and ContainerUpdateAvailable are separate flags; nothing here keeps them
        /// consistent with each other or with UpdateButtonEnabled.
        /// </summary>
        private bool updateAvailable;
        public bool UpdateAvailable { get { return updateAvailable; } set { RaisePropertyChanged(value, ref updateAvailable, nameof(UpdateAvailable)); } }

        private bool containerUpdateAvailable;
        public bool ContainerUpdateAvailable { get { return containerUpdateAvailable; } set { RaisePropertyChanged(value, ref containerUpdateAvailable, nameof(ContainerUpdateAvailable)); } }

        private bool connectionPossible;
        public bool ConnectionPossible { get { return connectionPossible; } set { RaisePropertyChanged(value, ref connectionPossible, nameof(ConnectionPossible)); } }

        /// <summary>
        /// A double with no clamping; the scale it uses is fixed only by the code that sets and
        /// reads it.
        /// </summary>
        private double percentProgress;
        public double PercentProgress { get { return percentProgress; } set { RaisePropertyChanged(value, ref percentProgress, nameof(PercentProgress)); } }

        /// <summary>
        /// Enabled and locked are independent flags, so a button can be enabled yet locked, and
        /// clearing one leaves the other unchanged.
        /// </summary>
        private bool updateButtonEnabled;
        public bool UpdateButtonEnabled { get { return updateButtonEnabled; } set { RaisePropertyChanged(value, ref updateButtonEnabled, nameof(UpdateButtonEnabled)); } }

        private bool isActionButtonLocked;
        public bool IsActionButtonLocked { get { return isActionButtonLocked; } set { RaisePropertyChanged(value, ref isActionButtonLocked, nameof(IsActionButtonLocked)); } }

        private bool hasErrorOnUpdate;
        public bool HasErrorOnUpdate { get { return hasErrorOnUpdate; } set { RaisePropertyChanged(value, ref hasErrorOnUpdate, nameof(HasErrorOnUpdate)); } }

        /// <summary>
        /// The three repair flags are set to false explicitly, the same as their default, so all
        /// start false.
        /// </summary>
        private bool showRepairButton = false;
        public bool ShowRepairButton { get { return showRepairButton; } set { RaisePropertyChanged(value, ref showRepairButton, nameof(ShowRepairButton)); } }

        private bool lockRepairButton = false;
        public bool LockRepairButton { get { return lockRepairButton; } set { RaisePropertyChanged(value, ref lockRepairButton, nameof(LockRepairButton)); } }

        private bool showRepairButtonInfoLabel = false;
        public bool ShowRepairButtonInfoLabel { get { return showRepairButtonInfoLabel; } set { RaisePropertyChanged(value, ref showRepairButtonInfoLabel, nameof(ShowRepairButtonInfoLabel)); } }

        private bool iosInfoLabelVisible;
        public bool IosInfoLabelVisible { get => iosInfoLabelVisible; set => RaisePropertyChanged(value, ref iosInfoLabelVisible, nameof(IosInfoLabelVisible)); }
    }
}

/*
 * Holds values for a Xamarin.Forms view (texts, identifiers, images, colors, flags and a row
 * height) as properties of a DtoBase subclass. Each getter returns its backing field, and each
 * setter passes the new value and that field by reference to the inherited RaisePropertyChanged.
 * No member computes or validates anything, so callers may set values in any order.
 */
using System;
using Bueffeln.Dtos;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// Five fields are private and the rest protected, so a subclass may assign the protected ones
    /// directly, which skips the RaisePropertyChanged call their setters make.
    /// </summary>
    public class ThemenCellContent : DtoBase
    {
        #region Felder
        private string text;
        private string themaId;
        private ImageSource icon;
        private ImageSource actionIcon;
        private string preis;

        /// <summary>
        /// Starts at 0 until set, and nothing here checks its range, so a zero or negative height
        /// is kept as given.
        /// </summary>
        protected double rowHeight;


        /// <summary>
        /// Like the other reference-typed fields, this starts null until its property is set.
        /// </summary>
        protected ImageSource statusIcon;
        protected bool isDownloaded;
        protected bool isAktiv;
        protected bool isExpanded;


        protected Color frameBackgroundColor;
        protected Color frameTextColor;

        /// <summary>
        /// All bool flags start false, and nothing here ties IsFree, IsVollversion and IsDownloaded
        /// together, so any combination can be stored.
        /// </summary>
        protected bool isFree;
        protected bool isVollversion;

        /// <summary>
        /// Identifiers are plain strings with no format check, so null and empty values are kept as
        /// given.
        /// </summary>
        protected String inAppID;
        protected String gebietID;


        /// <summary>
        /// Status and StatusColor are set separately, so changing one leaves the other as it was.
        /// </summary>
        protected String status;
        protected Color statusColor;


        /// <summary>
        /// IconText and IconTextColor are likewise independent of each other and of Icon.
        /// </summary>
        protected String iconText;
        protected Color iconTextColor;
        #endregion

        #region Properties

        public String Text
        {
            get { return this.text; }
            // The field is passed by ref so that the base method can assign it, and the getter
            // returns whatever that method leaves there.
            set { this.RaisePropertyChanged(value, ref text); }
        }

        public String ThemaId
        {
            get { return this.themaId; }
            set { this.RaisePropertyChanged(value, ref themaId); }
        }

        public ImageSource Icon
        {
            get { return this.icon; }
            set { this.RaisePropertyChanged(value, ref icon); }
        }

        public ImageSource ActionIcon
        {
            get { return this.actionIcon; }
            set { this.RaisePropertyChanged(value, ref actionIcon); }
        }

        public String Preis
        {
            get { return this.preis; }
            set { this.RaisePropertyChanged(value, ref preis); }
        }

        public double RowHeight
        {
            get { return this.rowHeight; }
            set { this.RaisePropertyChanged(value, ref rowHeight); }
        }

        public ImageSource StatusIcon
        {
            get { return this.statusIcon; }
            set { this.RaisePropertyChanged(value, ref statusIcon); }
        }

        public bool IsDownloaded
        {
            get { return this.isDownloaded; }
            set { this.RaisePropertyChanged(value, ref isDownloaded); }
        }

        public bool IsAktiv
        {
            get { return this.isAktiv; }
            set { this.RaisePropertyChanged(value, ref isAktiv); }
        }

        public bool IsExpanded
        {
            get { return this.isExpanded; }
            set { this.RaisePropertyChanged(value, ref isExpanded); }
        }

        /// <summary>
        /// Color is a value type, so reading this property never yields null.
        /// </summary>
        public Color FrameBackgroundColor
        {
            get { return this.frameBackgroundColor; }
            set { this.RaisePropertyChanged(value, ref frameBackgroundColor); }
        }

        public Color FrameTextColor
        {
            get { return this.frameTextColor; }
            set { this.RaisePropertyChanged(value, ref frameTextColor); }
        }

        public bool IsFree
        {
            get { return this.isFree; }
            set { this.RaisePropertyChanged(value, ref isFree); }
        }

        public bool IsVollversion
        {
            get { return this.isVollversion; }
            set { this.RaisePropertyChanged(value, ref isVollversion); }
        }

        public String InAppID
        {
            get { return this.inAppID; }
            set { this.RaisePropertyChanged(value, ref inAppID); }
        }

        public String GebietID
        {
            get { return this.gebietID; }
            set { this.RaisePropertyChanged(value, ref gebietID); }
        }

        public String Status
        {
            get { return this.status; }
            set { this.RaisePropertyChanged(value, ref status); }
        }

        public Color StatusColor
        {
            get { return this.statusColor; }
            set { this.RaisePropertyChanged(value, ref statusColor); }
        }

        public String IconText
        {
            get { return this.iconText; }
            set { this.RaisePropertyChanged(value, ref iconText); }
        }

        public Color IconTextColor
        {
            get { return this.iconTextColor; }
            set { this.RaisePropertyChanged(value, ref iconTextColor); }
        }
        #endregion
    }
}

/*
 * Holds one topic entry for a list: the Thema record, its icon as raw bytes, a status icon, an
 * icon text and color, a status text and color, and a delete flag. Setters route through
 * RaisePropertyChanged from DtoBase, except for StatusInt.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Xamarin.Forms;

namespace Bueffeln.Model
{
    public class ThemenItemModel : DtoBase
    {
        private Thema thema;
        public Thema Thema
        {
            get
            {
                return this.thema;
            }
            set
            {
                RaisePropertyChanged(value, ref this.thema, nameof(Thema));
            }
        }

        /// <summary>
        /// Raw image bytes rather than an ImageSource like StatusIcon; changing the array's
        /// contents in place goes through no setter and so raises no notification.
        /// </summary>
        private byte[] icon;
        public byte[] Icon
        {
            get
            {
                return this.icon;
            }
            set
            {
                RaisePropertyChanged(value, ref this.icon, nameof(Icon));
            }
        }

        private ImageSource statusIcon;
        public ImageSource StatusIcon
        {
            get
            {
                return this.statusIcon;
            }
            set
            {
                RaisePropertyChanged(value, ref this.statusIcon, nameof(StatusIcon));
            }
        }

        private string iconText;
        public string IconText
        {
            get
            {
                return this.iconText;
            }
            set
            {
                RaisePropertyChanged(value, ref this.iconText, nameof(IconText));
            }
        }

        /// <summary>
        /// Color is a struct, so until set this holds default(Color).
        /// </summary>
        private Color iconTextColor;
        public Color IconTextColor
        {
            get
            {
                return this.iconTextColor;
            }
            set
            {
                RaisePropertyChanged(value, ref this.iconTextColor, nameof(IconTextColor));
            }
        }

        private string status;
        public string Status
        {
            get
            {
                return this.status;
            }
            set
            {
                RaisePropertyChanged(value, ref this.status, nameof(Status));
            }
        }

        private Color statusColor;
        public Color StatusColor
        {
            get
            {
                return this.statusColor;
            }
            set
            {
                RaisePropertyChanged(value, ref this.statusColor, nameof(StatusColor));
            }
        }

        /// <summary>
        /// A Boolean flag, false until set; the class itself never reads it.
        /// </summary>
        private bool deleteContent;
        public bool DeleteContent
        {
            get
            {
                return this.deleteContent;
            }
            set
            {
                RaisePropertyChanged(value, ref this.deleteContent, nameof(DeleteContent));
            }
        }

        /// <summary>
        /// Unlike every other property here, this plain auto-property raises no PropertyChanged, so
        /// a binding on it does not see later changes.
        /// </summary>
        public int StatusInt { get; set; }
    }
}

/*
 * Bindable state of one theme row on the selection screen.
 * ThemenAuswahlViewModel.LoadThemenGebiete fills every property from the theme's purchase status,
 * and later code updates Status, StatusIcon and DeleteContent in place.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Xamarin.Forms;

namespace Bueffeln.Extensions.ObdaRex.Model
{
    public class ThemenItemModel : DtoBase
    {
        private Thema thema;

        public Thema Thema
        {
            get { return this.thema; }
            set { this.RaisePropertyChanged(value, ref thema); }
        }


        /// <summary>
        /// Raw image bytes from the theme's AppIcon row, or null when it has none.
        /// </summary>
        private byte[] icon;

        public byte[] Icon
        {
            get { return this.icon; }
            set { this.RaisePropertyChanged(value, ref icon); }
        }

        private ImageSource statusIcon;

        public ImageSource StatusIcon
        {
            get { return this.statusIcon; }
            set { this.RaisePropertyChanged(value, ref statusIcon); }
        }

        private string iconText;

        public string IconText
        {
            get { return this.iconText; }
            set { this.RaisePropertyChanged(value, ref iconText); }
        }

        private Color iconTextColor;

        public Color IconTextColor
        {
            get { return this.iconTextColor; }
            set { this.RaisePropertyChanged(value, ref iconTextColor); }
        }

        private string status;

        public string Status
        {
            get { return this.status; }
            set { this.RaisePropertyChanged(value, ref status); }
        }

        private Color statusColor;
        public Color StatusColor
        {
            get { return this.statusColor; }
            set { this.RaisePropertyChanged(value, ref statusColor); }
        }

        /// <summary>
        /// True while the theme's database is downloaded; reset to false after its content is
        /// deleted.
        /// </summary>
        private bool deleteContent;

        public bool DeleteContent
        {
            get { return this.deleteContent; }
            set { this.RaisePropertyChanged(value, ref deleteContent); }
        }

        /// <summary>
        /// Status code from the base ThemenAuswahlViewModel.GetThemeStatus. Unlike the other
        /// properties it raises no change notification; it selects the row texts and whether a
        /// price is fetched later.
        /// </summary>
        public int StatusInt { get; set; }

    }
}

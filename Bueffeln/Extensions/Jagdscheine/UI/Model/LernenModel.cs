/*
 * Extends the learning-screen model with bindable state for switching between the Bueffeln
 * learning system and fixed-order learning: a flag for the active mode, plus a label colour and an
 * icon for each mode. Each setter passes the new value, its backing field and the property name to
 * the base model's RaisePropertyChanged. The name strings must match the property names for
 * bindings to update.
 */
using Xamarin.Forms;

namespace Bueffeln.Extensions.Jagdscheine.UI.Model
{
    public class LernenModel : Bueffeln.Model.LernenModel
    {
        /// <summary>
        /// True while SQ8_Reihe is the selected algorithm. LernenViewModel sets this flag together
        /// with both colours and both icons, so all five stay consistent.
        /// </summary>
        private bool reihenfolgeLernenAktiv;
        public bool ReihenfolgeLernenAktiv
        {
            get { return reihenfolgeLernenAktiv; }
            set { RaisePropertyChanged(value, ref reihenfolgeLernenAktiv, "ReihenfolgeLernenAktiv"); }
        }

        private bool hasSwitch;
        public bool HasSwitch
        {
            get { return hasSwitch; }
            set { RaisePropertyChanged(value, ref hasSwitch, "HasSwitch"); }
        }

        private Color colorBueffelnLernsystem;
        public Color ColorBueffelnLernsystem
        {
            get { return colorBueffelnLernsystem; }
            set { RaisePropertyChanged(value, ref colorBueffelnLernsystem, "ColorBueffelnLernsystem"); }
        }

        private Color colorReihenfolgeLernsystem;
        public Color ColorReihenfolgeLernsystem
        {
            get { return colorReihenfolgeLernsystem; }
            set { RaisePropertyChanged(value, ref colorReihenfolgeLernsystem, "ColorReihenfolgeLernsystem"); }
        }

        private ImageSource imgSourceReiheLernen;
        public ImageSource ImgSourceReiheLernen
        {
            get { return imgSourceReiheLernen; }
            set { RaisePropertyChanged(value, ref imgSourceReiheLernen, "ImgSourceReiheLernen"); }
        }

        private ImageSource imgSourceLernsystem;
        public ImageSource ImgSourceLernsystem
        {
            get { return imgSourceLernsystem; }
            set { RaisePropertyChanged(value, ref imgSourceLernsystem, "ImgSourceLernsystem"); }
        }
    }
}

/*
 * Settings page state: a chosen Lernalgorithmus with its item list, one ImageSource icon per
 * option, visibility flags for some options, the Settings and DbSettings objects, and a reset lock
 * flag. Each property stores into its field through RaisePropertyChanged from DtoBase with its own
 * name. The class only holds values: it does not map settings to icons, fill the item list or
 * write anything back.
 */
using System.Collections.Generic;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Gui;
using Xamarin.Forms;

namespace Bueffeln.Model
{
    public class SettingsModel:DtoBase
    {

        /// <summary>
        /// Not checked against Lernalgorithmus_ItemList. A value missing from the list, or null, is
        /// stored as is.
        /// </summary>
        string lernalgorithmus_SelectedItem;
        public string Lernalgorithmus_SelectedItem
        {
            get
            {
                return lernalgorithmus_SelectedItem;
            }
            set
            {
                RaisePropertyChanged(value, ref lernalgorithmus_SelectedItem, "Lernalgorithmus_SelectedItem");
            }
        }

        /// <summary>
        /// Starts empty. As a List&lt;string&gt;, items added in place bypass the setter; only
        /// assigning a new list goes through RaisePropertyChanged.
        /// </summary>
        List<string> lernalgorithmus_ItemList = new List<string>();
        
        public List<string> Lernalgorithmus_ItemList
        {
            get
            {
                return lernalgorithmus_ItemList;
            }
            set
            {
                RaisePropertyChanged(value, ref lernalgorithmus_ItemList, "Lernalgorithmus_ItemList");
            }
        }

        /// <summary>
        /// The icon fields have no initializer, so each icon property returns null until an
        /// ImageSource is assigned.
        /// </summary>
        ImageSource automatischesFragenUpdate_Icon;
        public ImageSource AutomatischesFragenUpdate_Icon
        {
            get
            {
                return automatischesFragenUpdate_Icon;
            }
            set
            {
                RaisePropertyChanged(value, ref automatischesFragenUpdate_Icon, "AutomatischesFragenUpdate_Icon");
            }
        }

        ImageSource gemerkteFragenLernenRandomEnabled_Icon;

        public ImageSource GemerkteFragenLernenRandomEnabled_Icon
        {
            get
            {
                return gemerkteFragenLernenRandomEnabled_Icon;
            }
            set
            {
                RaisePropertyChanged(value, ref gemerkteFragenLernenRandomEnabled_Icon, "GemerkteFragenLernenRandomEnabled_Icon");
            }
        }

        /// <summary>
        /// KompakteFragenansicht has both this icon and the separate KompakteFragenansichtVisible
        /// flag further down; the two are set independently.
        /// </summary>
        ImageSource kompakteFragenansichtEnabled_Icon;

        public ImageSource KompakteFragenansichtEnabled_Icon
        {
            get
            {
                return kompakteFragenansichtEnabled_Icon;
            }
            set
            {
                RaisePropertyChanged(value, ref kompakteFragenansichtEnabled_Icon, "KompakteFragenansichtEnabled_Icon");
            }
        }

        ImageSource falscheAntwortHervorheben_Icon;

        public ImageSource FalscheAntwortHervorheben_Icon
        {
            get
            {
                return falscheAntwortHervorheben_Icon;
            }
            set
            {
                RaisePropertyChanged(value, ref falscheAntwortHervorheben_Icon, "FalscheAntwortHervorheben_Icon");
            }

        }

        ImageSource antwortReihenfolgeBeibehalten_Icon;

        public ImageSource AntwortReihenfolgeBeibehalten_Icon
        {
            get
            {
                return antwortReihenfolgeBeibehalten_Icon;
            }
            set
            {
                RaisePropertyChanged(value, ref antwortReihenfolgeBeibehalten_Icon, "AntwortReihenfolgeBeibehalten_Icon");
            }
        }

        ImageSource lernalgorithmus_Icon;

        public ImageSource Lernalgorithmus_Icon
        {
            get
            {
                return lernalgorithmus_Icon;
            }
            set
            {
                RaisePropertyChanged(value, ref lernalgorithmus_Icon, "Lernalgorithmus_Icon");
            }
        }

        /// <summary>
        /// Pairs with DatatransferMobileVisible below. Hiding the option does not clear this icon.
        /// </summary>
        ImageSource datatransferMobile_Icon;
        public ImageSource DatatransferMobile_Icon
        {
            get
            {
                return datatransferMobile_Icon;
            }
            set
            {
                RaisePropertyChanged(value, ref datatransferMobile_Icon, "DatatransferMobile_Icon");
            }
        }

        /// <summary>
        /// Visibility flags such as this one start false, so the option reports hidden until the
        /// flag is set.
        /// </summary>
        bool datatransferMobileVisible;
        public bool DatatransferMobileVisible
        {
            get
            {
                return datatransferMobileVisible;
            }
            set
            {
                RaisePropertyChanged(value, ref datatransferMobileVisible, "DatatransferMobileVisible");
            }
        }


        bool kompakteFragenansichtVisible;
        public bool KompakteFragenansichtVisible
        {
            get
            {
                return kompakteFragenansichtVisible;
            }
            set
            {
                RaisePropertyChanged(value, ref kompakteFragenansichtVisible, "KompakteFragenansichtVisible");
            }
        }



        /// <summary>
        /// Pairs with VibrationVisible further down. Sound_Icon and VorleseFunktion_Icon have no
        /// visibility flag in this class.
        /// </summary>
        ImageSource vibration_Icon;
        public ImageSource Vibration_Icon
        {
            get
            {
                return vibration_Icon;
            }
            set
            {
                RaisePropertyChanged(value, ref vibration_Icon, "Vibration_Icon");
            }
        }

        ImageSource sound_Icon;
        public ImageSource Sound_Icon
        {
            get
            {
                return sound_Icon;
            }
            set
            {
                RaisePropertyChanged(value, ref sound_Icon, "Sound_Icon");
            }
        }

        ImageSource vorleseFunktion_Icon;
        public ImageSource VorleseFunktion_Icon
        {
            get
            {
                return vorleseFunktion_Icon;
            }
            set
            {
                RaisePropertyChanged(value, ref vorleseFunktion_Icon, "VorleseFunktion_Icon");
            }
        }


        ImageSource lernleisteAnzeigen_Icon;

        public ImageSource LernleisteAnzeigen_Icon
        {
            get
            {
                return lernleisteAnzeigen_Icon;
            }
            set
            {
                RaisePropertyChanged(value, ref lernleisteAnzeigen_Icon, "LernleisteAnzeigen_Icon");
            }
        }

        /// <summary>
        /// Starts false like the other visibility flags, independent of Vibration_Icon being set.
        /// </summary>
        bool vibrationVisible;
        public bool VibrationVisible
        {
            get
            {
                return vibrationVisible;
            }
            set
            {
                RaisePropertyChanged(value, ref vibrationVisible, "VibrationVisible");
            }
        }

        /// <summary>
        /// Replacing the Settings reference goes through RaisePropertyChanged; changes to
        /// properties inside the existing object do not.
        /// </summary>
        Settings settings;
        public Settings Settings
        {
            get
            {
                return settings;
            }
            set
            {
                RaisePropertyChanged(value, ref settings, "Settings");
            }
        }

        /// <summary>
        /// Kept as a separate object next to Settings. The class copies no values between the two.
        /// </summary>
        DbSettings dbSettings;

        public DbSettings DbSettings
        {
            get
            {
                return dbSettings;
            }
            set
            {
                RaisePropertyChanged(value, ref dbSettings, "DbSettings");
            }
        }

        /// <summary>
        /// Backing field for IsLernstandResetLock, false by default.
        /// </summary>
        bool isLernstandResetLock;

        /// <summary>
        /// Wenn auf dem Webserver schon ein Reset gemacht wurde, aber im Client die Daten noch nicht gelöscht worden sind, dann wird der Wert auf true gesetzt, aber falls das Setting bereits von
        /// false auf true gesetzt wird, dann kann es auf die normalen Wert gesetzt werden
        /// </summary>
        public bool IsLernstandResetLock
        {
            get
            {
                return isLernstandResetLock;
            }
            // The setter stores any value it is given; the rule in the summary is not checked
            // here.
            set
            {
                RaisePropertyChanged(value, ref isLernstandResetLock, "IsLernstandResetLock");
            }
        }
    }
}

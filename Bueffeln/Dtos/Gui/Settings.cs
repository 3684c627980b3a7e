/*
 * Bindable set of user and app settings: learning and display options, sound and vibration, sync
 * timestamps and credentials, purchase and license data, counters, and the active topic id. Each
 * property is backed by a private field, and its setter passes the value and that field by
 * reference to RaisePropertyChanged of DtoBase. Dates start at DateTime.MinValue, most strings at
 * an empty string and a few flags at true, so a fresh instance holds defined values.
 */
using SQLite;
using System;

namespace Bueffeln.Dtos.Gui
{
    public class Settings : DtoBase
    {
        /// <summary>
        /// Starts false, like every flag here that has no initialiser.
        /// </summary>
        private bool automatischesFragenUpdate;
        public bool AutomatischesFragenUpdate
        {
            get { return this.automatischesFragenUpdate; }
            set { RaisePropertyChanged(value, ref this.automatischesFragenUpdate); }
        }

        private bool schnellesLernenAktiv;
        public bool SchnellesLernenAktiv
        {
            get { return this.schnellesLernenAktiv; }
            set { RaisePropertyChanged(value, ref this.schnellesLernenAktiv); }
        }

        private bool playAppSounds;
        public bool PlayAppSounds
        {
            get { return this.playAppSounds; }
            set { RaisePropertyChanged(value, ref this.playAppSounds); }
        }

        private bool vibrationOnIncorrectAnswer;
        public bool VibrationOnIncorrectAnswer
        {
            get { return this.vibrationOnIncorrectAnswer; }
            set { RaisePropertyChanged(value, ref this.vibrationOnIncorrectAnswer); }
        }

        /// <summary>
        /// Starts false; like the other display flags, it only stores the choice.
        /// </summary>
        private bool lernleisteAnzeigen;
        public bool LernleisteAnzeigen
        {
            get { return this.lernleisteAnzeigen; }
            set { RaisePropertyChanged(value, ref this.lernleisteAnzeigen); }
        }

        private bool falscheAntwortHervorheben;
        public bool FalscheAntwortHervorheben
        {
            get { return this.falscheAntwortHervorheben; }
            set { RaisePropertyChanged(value, ref this.falscheAntwortHervorheben); }
        }

        /// <summary>
        /// DateTime.MinValue is the starting value, so any real timestamp compares greater than it.
        /// </summary>
        private DateTime lastSyncDate = DateTime.MinValue;
        public DateTime LastSyncDate
        {
            get { return this.lastSyncDate; }
            set { RaisePropertyChanged(value, ref this.lastSyncDate); }
        }

        /// <summary>
        /// Kept as a string rather than a DateTime, so its format is whatever the writer stores; it
        /// starts empty.
        /// </summary>
        private string lastSyncDateContainerApp = "";
        public string LastSyncDateContainerApp
        {
            get { return this.lastSyncDateContainerApp; }
            set { RaisePropertyChanged(value, ref this.lastSyncDateContainerApp); }
        }

        /// <summary>
        /// Like LastSyncDate, starts at DateTime.MinValue, the earliest value a DateTime can hold.
        /// </summary>
        private DateTime lastGemerkteFragenResetDate = DateTime.MinValue;
        public DateTime LastGemerkteFragenResetDate
        {
            get { return this.lastGemerkteFragenResetDate; }
            set { RaisePropertyChanged(value, ref this.lastGemerkteFragenResetDate); }
        }

        private DateTime lastAppStart = DateTime.MinValue;
        public DateTime LastAppStart
        {
            get { return this.lastAppStart; }
            set { RaisePropertyChanged(value, ref this.lastAppStart); }
        }

        /// <summary>
        /// Starts at DateTime.MinValue, so the span from it to DateTime.Now is larger than any
        /// usual interval.
        /// </summary>
        private DateTime lastUpdateCheck = DateTime.MinValue;
        public DateTime LastUpdateCheck
        {
            get { return this.lastUpdateCheck; }
            set { RaisePropertyChanged(value, ref this.lastUpdateCheck); }
        }

        /// <summary>
        /// WebSyncUserName and WebSyncLastUserName are separate strings that both start empty;
        /// nothing here keeps them in step.
        /// </summary>
        private string webSyncUserName = "";

        public string WebSyncUserName
        {
            get { return this.webSyncUserName; }
            set { RaisePropertyChanged(value, ref this.webSyncUserName); }
        }

        private string webSyncLastUserName = "";

        public string WebSyncLastUserName
        {
            get { return this.webSyncLastUserName; }
            set { RaisePropertyChanged(value, ref this.webSyncLastUserName); }
        }

        /// <summary>
        /// Holds the sync token as a plain string in this object; it starts empty.
        /// </summary>
        private string webSyncToken = "";

        public string WebSyncToken
        {
            get { return this.webSyncToken; }
            set { RaisePropertyChanged(value, ref this.webSyncToken); }
        }

        private bool isTester;
        public bool IsTester
        {
            get { return this.isTester; }
            set { RaisePropertyChanged(value, ref this.isTester); }
        }

        /// <summary>
        /// Starts at 0; nothing here bounds or increments it.
        /// </summary>
        private int anzahlStarts;
        public int AnzahlStarts
        {
            get { return this.anzahlStarts; }
            set { RaisePropertyChanged(value, ref this.anzahlStarts); }
        }

        private int letzteNewsNr;
        public int LetzteNewsNr
        {
            get { return this.letzteNewsNr; }
            set { RaisePropertyChanged(value, ref this.letzteNewsNr); }
        }

        /// <summary>
        /// Starts true, one of the few flags here with a true default.
        /// </summary>
        private bool datatransferMobile = true;
        public bool DatatransferMobile
        {
            get { return this.datatransferMobile; }
            set { RaisePropertyChanged(value, ref this.datatransferMobile); }
        }

        /// <summary>
        /// InAppPurchases and Vollversionen are single strings that each start empty, so any list
        /// they hold must be encoded in that string by the writer.
        /// </summary>
        private string inAppPurchases = "";
        public string InAppPurchases
        {
            get { return this.inAppPurchases; }
            set { RaisePropertyChanged(value, ref this.inAppPurchases); }
        }

        private string vollversionen = "";
        public string Vollversionen
        {
            get { return this.vollversionen; }
            set { RaisePropertyChanged(value, ref this.vollversionen); }
        }

        /// <summary>
        /// Starts empty, so it differs from any non-empty version string until one is stored.
        /// </summary>
        private string lastAppVersion = "";
        public string LastAppVersion
        {
            get { return this.lastAppVersion; }
            set { RaisePropertyChanged(value, ref this.lastAppVersion); }
        }

        /// <summary>
        /// FeedbackEnabled and GemerkteFragenLernenRandomEnabled both start true.
        /// </summary>
        private bool feedbackEnabled = true;

        public bool FeedbackEnabled
        {
            get { return this.feedbackEnabled; }
            set { RaisePropertyChanged(value, ref this.feedbackEnabled); }
        }

        /// <summary>
        /// Starts false and is only a stored flag; nothing in this class checks a license.
        /// </summary>
        private bool validGoogleLicenseExists;
        public bool ValidGoogleLicenseExists
        {
            get { return this.validGoogleLicenseExists; }
            set { RaisePropertyChanged(value, ref this.validGoogleLicenseExists); }
        }

        private bool gemerkteFragenLernenRandomEnabled = true;
        public bool GemerkteFragenLernenRandomEnabled
        {
            get { return this.gemerkteFragenLernenRandomEnabled; }
            set { RaisePropertyChanged(value, ref this.gemerkteFragenLernenRandomEnabled); }
        }

        private bool kompakteFragenansichtEnabled;
        public bool KompakteFragenansichtEnabled
        {
            get { return this.kompakteFragenansichtEnabled; }
            set { RaisePropertyChanged(value, ref this.kompakteFragenansichtEnabled); }
        }

        /// <summary>
        /// The only string property here with no initialiser, so it starts null rather than empty.
        /// </summary>
        private string aktivesThemaId;
        public string AktivesThemaId
        {
            get { return this.aktivesThemaId; }
            set { RaisePropertyChanged(value, ref this.aktivesThemaId); }
        }

        /// <summary>
        /// An int starting at 0, separate from LastAppVersion, which is a string.
        /// </summary>
        private int dataUpdateVersion;
        public int DataUpdateVersion
        {
            get { return this.dataUpdateVersion; }
            set { RaisePropertyChanged(value, ref this.dataUpdateVersion); }
        }

        /// <summary>
        /// Same name and type as in DbSettings; this class does not keep the two in step.
        /// </summary>
        private bool antwortReihenfolgeBeibehalten;
        public bool AntwortReihenfolgeBeibehalten
        {

            get { return antwortReihenfolgeBeibehalten; }
            set { RaisePropertyChanged(value, ref this.antwortReihenfolgeBeibehalten); }
        }

        private bool vorlesefunktionEnabled;
        public bool VorlesefunktionEnabled
        {
            get { return this.vorlesefunktionEnabled; }
            set { RaisePropertyChanged(value, ref this.vorlesefunktionEnabled); }
        }

        /// <summary>
        /// Starts false, like VorlesefunktionEnabled and KompakteFragenansichtEnabled.
        /// </summary>
        private bool frageVollbild;
        public bool FrageVollbild
        {
            get { return this.frageVollbild; }
            set { RaisePropertyChanged(value, ref this.frageVollbild); }
        }


        /// <summary>
        /// An int starting at 0, not an exception object.
        /// </summary>
        private int letzteException;
        public int LetzteException
        {
            get { return this.letzteException; }
            set { RaisePropertyChanged(value, ref this.letzteException); }
        }

    }
}

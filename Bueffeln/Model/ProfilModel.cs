/*
 * Profile state with user name, e-mail, last sync text, a news list and three flags. Each is kept
 * in a private field and set through RaisePropertyChanged from DtoBase with the property's name.
 * Only the news list gets an initial value; the strings start null and the flags false.
 */
using System.Collections.Generic;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Webservice;

namespace Bueffeln.Model
{
    public class ProfilModel:DtoBase
    {
        bool themaAktiv;
        public bool ThemaAktiv
        {
            get
            {
                return themaAktiv;
            }
            set
            {
                RaisePropertyChanged(value, ref themaAktiv, "ThemaAktiv");
            }
        }

        string benutzername;
        public string Benutzername
        {
            get
            {
                return benutzername;
            }
            set
            {
                RaisePropertyChanged(value, ref benutzername, "Benutzername");
            }
        }

        /// <summary>
        /// Flag only. Nothing in this class ties it to LastSync or starts anything when it changes.
        /// </summary>
        bool lernstandSynchronisierenEnabled;
        public bool LernstandSynchronisierenEnabled
        {
            get
            {
                return lernstandSynchronisierenEnabled;
            }
            set
            {
                RaisePropertyChanged(value, ref lernstandSynchronisierenEnabled, "LernstandSynchronisierenEnabled");
            }
        }

        /// <summary>
        /// Kept as a string, so any date formatting happens before assignment; the class does no
        /// parsing.
        /// </summary>
        string lastSync;
        public string LastSync
        {
            get
            {
                return lastSync;
            }
            set
            {
                RaisePropertyChanged(value, ref lastSync, "LastSync");
            }
        }

        string email;

        public string EMail
        {
            get
            {
                return email;
            }
            set
            {
                RaisePropertyChanged(value, ref email, "EMail");
            }
        }

        /// <summary>
        /// Starts as an empty List, not an ObservableCollection. Adding or removing items in place
        /// does not pass through the setter; only replacing the whole list with another one does.
        /// </summary>
        List<WebServiceNewsResult> news = new List<WebServiceNewsResult>();

        public List<WebServiceNewsResult> News
        {
            get
            {
                return news;
            }
            set
            {
                RaisePropertyChanged(value, ref news, "News");
            }
        }

        /// <summary>
        /// False by default, and nothing in this class changes it.
        /// </summary>
        bool abmeldenButtonLocked;
        public bool AbmeldenButtonLocked
        {
            get
            {
                return abmeldenButtonLocked;
            }
            set
            {
                RaisePropertyChanged(value, ref abmeldenButtonLocked, "AbmeldenButtonLocked");
            }
        }
    }
}

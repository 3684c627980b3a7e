/*
 * Bindable per-database settings: the Lernalgorithmus choice, whether answer order is kept, and a
 * ThemaKostenlos flag, each set through RaisePropertyChanged.
 */
using Bueffeln.Dtos.Enums;
using Xamarin.Forms;

namespace Bueffeln.Dtos.Gui
{
    public class DbSettings : DtoBase
    {
        private Lernalgorithmus lernalgorithmus;
        public Lernalgorithmus Lernalgorithmus
        {
            get { return this.lernalgorithmus; }
            set { RaisePropertyChanged(value, ref this.lernalgorithmus); }
        }

        private bool antwortReihenfolgeBeibehalten;
        public bool AntwortReihenfolgeBeibehalten
        {

            get { return antwortReihenfolgeBeibehalten; }
            set { RaisePropertyChanged(value, ref this.antwortReihenfolgeBeibehalten); }
        }

        /// <summary>
        /// The backing field appKostenlos belongs to ThemaKostenlos despite the different name.
        /// </summary>
        private bool appKostenlos;
        public bool ThemaKostenlos
        {
            get { return this.appKostenlos; }
            set { RaisePropertyChanged(value, ref this.appKostenlos); }
        }
    }
}

/*
 * Holds the two checkbox flags for the chapter choice; SettingsViewModel keeps them opposite, so
 * exactly one is true after each of its updates.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Extensions.AmateurfunkA.UI
{
    public class SettingsModelExtension : DtoBase
    {
        private bool isKomplett;

        private bool isErweiterung;

        public bool IsKomplett
        {
            get { return isKomplett; }
            set { RaisePropertyChanged(value, ref isKomplett); }
        }

        public bool IsErweiterung
        {
            get { return isErweiterung; }
            set { RaisePropertyChanged(value, ref isErweiterung); }
        }
    }
}

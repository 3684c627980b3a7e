/*
 * Holds the three chapter-selection flags the settings checkboxes bind to; each setter passes the
 * new value and backing field to the base RaisePropertyChanged helper.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Extensions.Bodenseepatent.UI {
    public class SettingsModelExtension: DtoBase {

        private bool isMotorbootschein;
        public bool IsMotorbootschein {
            get => isMotorbootschein;
            set => RaisePropertyChanged(value, ref isMotorbootschein);
        }

        private bool isSegelschein;
        public bool IsSegelschein {
            get => isSegelschein;
            set => RaisePropertyChanged(value, ref isSegelschein);
        }

        private bool isHochrhein;
        public bool IsHochrhein {
            get => isHochrhein;
            set => RaisePropertyChanged(value, ref isHochrhein);
        }
    }

}

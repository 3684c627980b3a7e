/*
 * Holds the two learning-mode flags that the chapter selection checkboxes bind to two-way. Each
 * setter hands the new value and its backing field to the base's RaisePropertyChanged.
 */
using Xamarin.Forms;

namespace Bueffeln.Extensions.Giftschein.UI
{
    public class SettingsModelExtension : Dtos.DtoBase
    {
        //Properties
        public bool IsEingeschraenkteSachkunde
        {
            get { return isEingeschraenkteSachkunde; }
            set { RaisePropertyChanged(value, ref isEingeschraenkteSachkunde); }
        }

        public bool IsVollstaendigeSachkunde
        {
            get { return isVollstaendigeSachkunde; }
            set { RaisePropertyChanged(value, ref isVollstaendigeSachkunde); }
        }

        private bool isEingeschraenkteSachkunde;
        private bool isVollstaendigeSachkunde;

    }
}

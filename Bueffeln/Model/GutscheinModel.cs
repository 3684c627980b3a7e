/*
 * Holds the Gutscheincode string, stored through DtoBase.RaisePropertyChanged; no format or length
 * check happens here.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class GutscheinModel : DtoBase
    {
        private string gutscheincode;
        public string Gutscheincode { get => gutscheincode; set => RaisePropertyChanged(value, ref gutscheincode, nameof(Gutscheincode)); }

        public GutscheinModel()
        { }
    }
}

/*
 * Holds one HTML string, stored only through DtoBase.RaisePropertyChanged with its backing field
 * and property name.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class BeschreibungPageModel : DtoBase
    {
        private string html;
        public string Html { get => html; set => RaisePropertyChanged(value, ref html, nameof(Html)); }

        public BeschreibungPageModel()
        { }
    }
}

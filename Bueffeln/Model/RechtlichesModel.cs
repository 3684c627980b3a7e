/*
 * Holds three HTML strings, ImpressumHtml, AgbHtml and DatenschutzHtml, each set through
 * RaisePropertyChanged from DtoBase with its property name. They start null, and the class neither
 * loads nor checks the markup.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class RechtlichesModel : DtoBase
    {
        string impressumHtml;
        public string ImpressumHtml
        {
            get
            {
                return impressumHtml;
            }
            set
            {
                RaisePropertyChanged(value, ref impressumHtml, "ImpressumHtml");
            }
        }

        /// <summary>
        /// Each string is independent, so setting one leaves the other two untouched.
        /// </summary>
        string agbHtml;

        public string AgbHtml
        {
            get
            {
                return agbHtml;
            }
            set
            {
                RaisePropertyChanged(value, ref agbHtml, "AgbHtml");
            }
        }

        string datenschutzHtml;

        public string DatenschutzHtml
        {
            get
            {
                return datenschutzHtml;
            }
            set
            {
                RaisePropertyChanged(value, ref datenschutzHtml, "DatenschutzHtml");
            }
        }

    }
}

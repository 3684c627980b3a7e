/*
 * Groups three Legal objects, AGB, Datenschutz and Impressum, each null until assigned.
 */
using Bueffeln.Dtos.Database;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceGetLegalsResult : DtoBase
    {
        public Legal AGB { get; set; }
        public Legal Datenschutz { get; set; }
        public Legal Impressum { get; set; }
    }
}

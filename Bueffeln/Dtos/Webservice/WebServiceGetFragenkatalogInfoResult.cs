/*
 * Holds nine integer counts alongside a ThemaId string. Unlike the other web service types shown,
 * it has no DtoBase base class.
 */
namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceGetFragenkatalogInfoResult
    {
        public int Antwortanzahl { get; set; }
        public int Antwortauswahlanzahl { get; set; }
        public int Bilderanzahl { get; set; }
        public int Dateianzahl { get; set; }
        public int Fragenanzahl { get; set; }
        public int Kapitelanzahl { get; set; }
        public int Theorieanzahl { get; set; }
        public string ThemaId { get; set; }
        public int Unterkapitelanzahl { get; set; }
        public int Videoanzahl { get; set; }
    }
}

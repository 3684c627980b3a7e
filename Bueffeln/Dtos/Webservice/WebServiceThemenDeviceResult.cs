/*
 * Holds a list of thema items, starting empty. Each item has an obj_id, a Titel, an AppStoreLink,
 * icon bytes and a Gebiet string.
 */
using System.Collections.Generic;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceThemenDeviceResult : DtoBase
    {
        public List<WebServiceThemenDeviceResultItem> Themen { get; set; } = new List<WebServiceThemenDeviceResultItem>();
    }

    public class WebServiceThemenDeviceResultItem : DtoBase
    {
        public string obj_id { get; set; }
        public string Titel { get; set; }
        public string AppStoreLink { get; set; }
        public byte[] IconBlob { get; set; }
        public string Gebiet { get; set; }
    }
}

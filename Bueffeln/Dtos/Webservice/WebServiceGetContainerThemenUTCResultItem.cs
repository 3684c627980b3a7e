/*
 * Holds ThemaId, TimeStamp, Name, InAppID and GebietID; Icon is a string here, unlike the
 * byte-array icons in other models.
 */
using System;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceGetContainerThemenUTCResultItem : DtoBase
    {
        public string ThemaId { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Name { get; set; }
        public string InAppID { get; set; }
        public string Icon { get; set; }
        public string GebietID { get; set; }
    }
}

/*
 * Holds WebServiceGetContainerThemenUTCResultItem entries, starting as an empty list, plus an
 * error message.
 */
using System.Collections.Generic;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceGetContainerThemenUTCResult : DtoBase
    {
        public List<WebServiceGetContainerThemenUTCResultItem> Themen { get; set; } = new List<WebServiceGetContainerThemenUTCResultItem>();
        public string ErrorMessage { get; set; }
    }
}

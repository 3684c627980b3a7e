/*
 * Holds changelog items plus an error message; Changelogs starts as an empty list.
 */
using System.Collections.Generic;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceChangeLogResult : DtoBase
    {
        public List<WebServiceChangeLogResultItem> Changelogs { get; set; } = new List<WebServiceChangeLogResultItem>();
        public string ErrorMessage { get; set; }
    }
}

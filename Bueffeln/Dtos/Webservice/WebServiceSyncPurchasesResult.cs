/*
 * Holds a sync result type, a PurchasedThemenIds list and an error message. The list is empty
 * rather than null after construction.
 */
using Bueffeln.Dtos.Enums;
using System.Collections.Generic;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceSyncPurchasesResult : DtoBase
    {
        public WebServiceSyncPurchasesResult()
        {
            PurchasedThemenIds = new List<string>();
        }
        public WebServiceSyncResultType Type { get; set; }

        public List<string> PurchasedThemenIds { get; set; } = new List<string>();

        public string ErrorMessage { get; set; }
    }
}

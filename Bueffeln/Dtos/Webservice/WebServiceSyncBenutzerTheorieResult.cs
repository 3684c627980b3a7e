/*
 * Carries a WebServiceSyncResultType and an error message, nothing else.
 */
using Bueffeln.Dtos.Enums;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceSyncBenutzerTheorieResult : DtoBase
    {
        public WebServiceSyncResultType Type { get; set; }
        public string ErrorMessage { get; set; }
    }
}

/*
 * Carries only a WebServiceSyncResultType and an error message.
 */
using System;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceSyncScoresResult : DtoBase
    {
        public Enums.WebServiceSyncResultType Type { get; set; }
        public string ErrorMessage { get; set; }
    }
}

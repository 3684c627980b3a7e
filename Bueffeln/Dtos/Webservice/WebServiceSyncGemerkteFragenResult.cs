/*
 * Adds a LastResetDate to the usual sync result type and error message.
 */
using System;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceSyncGemerkteFragenResult : DtoBase
    {
        public Enums.WebServiceSyncResultType Type { get; set; }

        public DateTime LastResetDate { get; set; }

        public string ErrorMessage { get; set; }
    }
}

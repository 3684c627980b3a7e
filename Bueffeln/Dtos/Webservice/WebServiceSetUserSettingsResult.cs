/*
 * Reports only a sync result type and an error message, like its thema counterpart.
 */
using Bueffeln.Dtos.Enums;
using System;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceSetUserSettingsResult : DtoBase
    {
        public WebServiceSyncResultType Type { get; set; }
        public string ErrorMessage { get; set; }
    }
}

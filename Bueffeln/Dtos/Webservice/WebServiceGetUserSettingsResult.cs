/*
 * Has the same shape as the thema settings result: a sync result Type, a KeyValue Data list that
 * starts empty, and an error message.
 */
using Bueffeln.Dtos.Enums;
using System;
using System.Collections.Generic;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceGetUserSettingsResult : DtoBase
    {
        public WebServiceSyncResultType Type { get; set; }
        public List<KeyValue> Data { get; set; } = new List<KeyValue>();
        public string ErrorMessage { get; set; }
    }
}

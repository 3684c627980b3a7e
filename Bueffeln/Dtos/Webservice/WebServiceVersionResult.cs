/*
 * Holds a version string, its date and an AppStoreLink.
 */
using System;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceVersionResult : DtoBase
    {
        public string AppStoreLink { get; set; }
        public DateTime Datum { get; set; }
        public string Version { get; set; }
    }
}

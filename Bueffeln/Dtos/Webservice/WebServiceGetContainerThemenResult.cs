/*
 * Holds a ThemenIds string list, starting empty, and an error message.
 */
using System.Collections.Generic;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceGetContainerThemenResult : DtoBase
    {
        public List<string> ThemenIds { get; set; } = new List<string>();
        public string ErrorMessage { get; set; }
    }
}

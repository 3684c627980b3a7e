/*
 * Holds a list of Werbelink objects, starting empty, and an error message.
 */
using Bueffeln.Dtos.Database;
using System.Collections.Generic;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceGetWerbelinkResult : DtoBase
    {
        public List<Werbelink> Werbelinks { get; set; } = new List<Werbelink>();
        public string ErrorMessage { get; set; }
    }
}

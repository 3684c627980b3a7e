/*
 * Pairs an XDocument body with an ErrorText and a WsMethod string.
 */
using System.Xml.Linq;

namespace Bueffeln.Dtos.Logic
{
    public class WebServiceResponse
    {
        public string ErrorText { get; set; }

        public string WsMethod { get; set; }

        public XDocument Content { get; set; }

        /// <summary>
        /// A null or empty ErrorText counts as success; any other text, even whitespace, counts as
        /// an error.
        /// </summary>
        public bool HasError()
        {
            return !string.IsNullOrEmpty(this.ErrorText);
        }
    }
}

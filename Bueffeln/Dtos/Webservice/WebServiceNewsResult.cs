/*
 * Holds one news entry: a number, a date, a text, a link, a title text and image bytes.
 */
using System;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceNewsResult : DtoBase
    {
        public int Nr { get; set; }
        public DateTime Datum { get; set; }
        public string Text { get; set; }
        public string Link { get; set; }
        public string Titeltext { get; set; }
        public byte[] Image { get; set; }
    }
}

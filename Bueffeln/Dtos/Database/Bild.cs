/*
 * Row type for binary content, mapped by sqlite-net with obj_id as primary key; Daten holds the
 * raw bytes, and ContentType and Filename describe them. Bemerkung and GroupId lack
 * UpdatedByWebService, unlike the other columns.
 */
using SQLite;
using System;
using Xamarin.Forms;

namespace Bueffeln.Dtos.Database
{
    public class Bild : DtoBase
    {
        [PrimaryKey, NotNull]
        public string obj_id { get; set; }

        /// <summary>
        /// One of two columns without UpdatedByWebService; GroupId is the other.
        /// </summary>
        public string Bemerkung { get; set; }

        [UpdatedByWebService]
        public string ContentType { get; set; }

        /// <summary>
        /// Raw content bytes, stored as a blob column by sqlite-net.
        /// </summary>
        [UpdatedByWebService]
        public byte[] Daten { get; set; }

        [UpdatedByWebService]
        public string Filename { get; set; }

        [UpdatedByWebService]
        public string frage_id { get; set; }

        [UpdatedByWebService]
        public string antwort_id { get; set; }

        public string GroupId { get; set; }

        [UpdatedByWebService]
        public string video_id { get; set; }

        [UpdatedByWebService]
        public string thema_id { get; set; }

        [UpdatedByWebService]
        public string Type { get; set; }


        [UpdatedByWebService]
        public string theorie_id { get; set; }
    }
}

/*
 * Row type shaped like Bild but with fewer id columns: sqlite-net keys it on obj_id, and it stores
 * binary content in Daten along with its ContentType and Filename.
 */
using SQLite;
using Xamarin.Forms;

namespace Bueffeln.Dtos.Database
{
    public class Datei : DtoBase
    {
        [PrimaryKey, NotNull]
        public string obj_id { get; set; }

        /// <summary>
        /// The only column here without UpdatedByWebService.
        /// </summary>
        public string Bemerkung { get; set; }

        [UpdatedByWebService]
        public string ContentType { get; set; }

        [UpdatedByWebService]
        public byte[] Daten { get; set; }

        [UpdatedByWebService]
        public string Filename { get; set; }

        [UpdatedByWebService]
        public string frage_id { get; set; }

        [UpdatedByWebService]
        public string antwort_id { get; set; }

        [UpdatedByWebService]
        public string theorie_id { get; set; }
    }
}

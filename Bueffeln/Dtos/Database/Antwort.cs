/*
 * Describes an answer row that sqlite-net maps to a table, keyed by the string obj_id; every other
 * column carries UpdatedByWebService.
 */
using SQLite;
using Xamarin.Forms;

namespace Bueffeln.Dtos.Database
{
    public class Antwort : DtoBase
    {
        [PrimaryKey, NotNull]
        public string obj_id { get; set; }

        [UpdatedByWebService]
        public string Antworttext { get; set; }

        [UpdatedByWebService]
        public bool IsKorrekt { get; set; }

        [UpdatedByWebService]
        public int Nr { get; set; }

        [UpdatedByWebService]
        public string frage_id { get; set; }

        [UpdatedByWebService]
        public int Zuordnung { get; set; }

        /// <summary>
        /// Column maps this property to the lower-case column name hinweis instead of the property
        /// name.
        /// </summary>
        [Column("hinweis"), UpdatedByWebService]
        public string Hinweis { get; set; }
    }
}

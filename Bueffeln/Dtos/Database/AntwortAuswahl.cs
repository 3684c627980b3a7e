/*
 * Row type mapped by sqlite-net to its own table with the string primary key obj_id; each
 * remaining column is tagged UpdatedByWebService.
 */
using SQLite;
using Xamarin.Forms;

namespace Bueffeln.Dtos.Database
{
    public class AntwortAuswahl : DtoBase
    {
        [PrimaryKey, NotNull]
        public string obj_id { get; set; }

        [UpdatedByWebService]
        public string antwort_id { get; set; }

        [UpdatedByWebService]
        public int Nr { get; set; }

        [UpdatedByWebService]
        public int AntwortSet { get; set; }

        [UpdatedByWebService]
        public string Text { get; set; }

        /// <summary>
        /// Stored under the column name hinweis, as in Antwort.
        /// </summary>
        [Column("hinweis"), UpdatedByWebService]
        public string Hinweis { get; set; }
    }
}

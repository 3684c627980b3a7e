/*
 * Row type for the Video table, keyed by a string obj_id; it holds frage_id, antwort_id and
 * theorie_id strings plus image and file ids, with Width and Height as ints. Bemerkung and
 * endebild_id are the only non-key fields without UpdatedByWebService.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

	public class Video : DtoBase
    {
		[PrimaryKey, NotNull]
		public string obj_id { get; set; }

		[UpdatedByWebService]
		public string Name { get; set; }

		[UpdatedByWebService]
		public int Width { get; set; }

		[UpdatedByWebService]
		public int Height { get; set; }

		public string Bemerkung { get; set; }

		[UpdatedByWebService]
		public string vorschaubild_id { get; set; }

		public string endebild_id { get; set; }

		[UpdatedByWebService]
		public string datei_id { get; set; }

		[UpdatedByWebService]
		public string frage_id { get; set; }

		[UpdatedByWebService]
		public string antwort_id { get; set; }

		[UpdatedByWebService]
		public string theorie_id { get; set; }

	}
}

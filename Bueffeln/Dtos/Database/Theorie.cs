/*
 * Row type for the Theorie table, keyed by a string obj_id; unlike most tables here its thema_id
 * is marked UpdatedByWebService, alongside the chapter and subchapter id strings, Nr, Bezeichnung
 * and Text.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

#pragma warning disable 1591
	public class Theorie : DtoBase
    {
		[PrimaryKey, NotNull]
		public string obj_id { get; set; }

		[UpdatedByWebService]
		public string thema_id { get; set; }

		[UpdatedByWebService]
		public string TheorieKapitelID { get; set; }

		[UpdatedByWebService]
		public string TheorieUnterkapitelID { get; set; }

		[UpdatedByWebService]
		public int Nr { get; set; }

		[UpdatedByWebService]
		public string Bezeichnung { get; set; }

		[UpdatedByWebService]
		public string Text { get; set; }

	}
#pragma warning restore 1591
}

/*
 * Row type for the TheorieUnterkapitel table, not derived from DtoBase; Oberkapitel is a plain
 * string and thema_id carries no UpdatedByWebService mark.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

#pragma warning disable 1591
	public class TheorieUnterkapitel
    {
		[PrimaryKey, NotNull]
		public string obj_id { get; set; }

		[UpdatedByWebService]
		public string Oberkapitel { get; set; }

		[UpdatedByWebService]
		public int Nr { get; set; }

		[UpdatedByWebService]
		public string Bezeichnung { get; set; }

		public string thema_id { get; set; }
	}
#pragma warning restore 1591
}

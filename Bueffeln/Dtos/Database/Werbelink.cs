/*
 * Row type for the Werbelink table, keyed by a string obj_id, with GebietId, Nummer and Link as
 * strings and Width and Height as ints, all marked UpdatedByWebService.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

#pragma warning disable 1591

	/// <summary>
	/// Werbelink-DTO / -Tabelle
	/// </summary>
	public class Werbelink : DtoBase
    {
		[PrimaryKey, NotNull]
		public string obj_id { get; set; }

		[UpdatedByWebService]
		public string GebietId { get; set; }

		[UpdatedByWebService]
		public string Nummer { get; set; }

		[UpdatedByWebService]
		public string Link { get; set; }

		[UpdatedByWebService]
		public int Width { get; set; }

		[UpdatedByWebService]
		public int Height { get; set; }
	}
#pragma warning restore 1591
}

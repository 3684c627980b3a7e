/*
 * Row type for the Unterkapitel table, keyed by a string obj_id and holding a kapitel_id string;
 * Bemerkung is the only field besides the key without UpdatedByWebService.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

	#pragma warning disable 1591

	/// <summary>
	/// Unterkapitel-DTO / Tabelle
	/// </summary>
	public class Unterkapitel : DtoBase
    {
		[PrimaryKey, NotNull]
		public string obj_id { get; set; }

		public string Bemerkung { get; set; }

		[UpdatedByWebService]
		public string Bezeichnung { get; set; }

		[UpdatedByWebService]
		public int Nr { get; set; }

		[UpdatedByWebService]
		public string kapitel_id { get; set; }

		[UpdatedByWebService]
		public bool IsProbekapitel { get; set; }
	}

	#pragma warning restore 1591
}

/*
 * Row type for the Kapitel table, keyed by a string obj_id and carrying a thema_id string plus
 * numbering, flags and exam settings. Bemerkung and thema_id are the only fields besides the key
 * without UpdatedByWebService.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

#pragma warning disable 1591
	public class Kapitel : DtoBase
    {
		[PrimaryKey, NotNull]
		public string obj_id { get; set; }

		public string Bemerkung { get; set; }

		[UpdatedByWebService]
		public string Bezeichnung { get; set; }

		[UpdatedByWebService]
		public bool IsMitUnterkapiteln { get; set; }

		[UpdatedByWebService]
		public bool IsProbekapitel { get; set; }

		[UpdatedByWebService]
		public int Nr { get; set; }

		public string thema_id { get; set; }

		/// <summary>
		/// An int, unlike the bool flags around it.
		/// </summary>
		[UpdatedByWebService]
		public int IsPruefung { get; set; }

		[UpdatedByWebService]
		public int PruefungAnzFragen { get; set; }

		[UpdatedByWebService]
		public int PruefungKorrekt { get; set; }

		[UpdatedByWebService]
		public bool IsPruefungOnly { get; set; }

		[UpdatedByWebService]
		public bool IsAktiv { get; set; }

		[UpdatedByWebService]
		public string InAppId { get; set; }

	}
#pragma warning restore 1591
}

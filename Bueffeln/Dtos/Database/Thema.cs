/*
 * Row type for the Thema table, keyed by a non-null string obj_id, with descriptive texts, the
 * Gebiet_id and Mandant_id strings, exam settings and availability flags. SitemapDescription,
 * LastUpdate, ProbeProzent and BereitsMotiviert are the only fields besides the key without
 * UpdatedByWebService.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

#pragma warning disable 1591
	#region Thema

	/// <summary>
	/// Themen-DTO / -Tabelle
	/// </summary>
	public class Thema : DtoBase
    {
		[PrimaryKey, NotNull]
		public string obj_id { get; set; }

		[UpdatedByWebService]
		public string Beschreibung { get; set; }

		[UpdatedByWebService]
		public string Bezeichnung { get; set; }

		[UpdatedByWebService]
		public string Copyright { get; set; }

		public string SitemapDescription { get; set; }

		[UpdatedByWebService]
		public string IPhoneTitel { get; set; }

		[UpdatedByWebService]
		public string IPhoneBeschreibung { get; set; }

		public string LastUpdate { get; set; }

		/// <summary>
		/// A float, while PruefungAbLernstand and BereitsMotiviert are doubles.
		/// </summary>
		public float ProbeProzent { get; set; }

		[UpdatedByWebService]
		public string ServiceEmail { get; set; }

		[UpdatedByWebService]
		public string Gebiet_id { get; set; }

		[UpdatedByWebService]
		public string Mandant_id { get; set; }

		/// <summary>
		/// PruefungAktiv and PruefungKapitelweise are ints, not bools; PruefungDauer,
		/// PruefungAnzFragen, PruefungKorrekt and PruefungKorrektProz are plain ints too, with no
		/// range check in this class.
		/// </summary>
		[UpdatedByWebService]
		public int PruefungAktiv { get; set; }

		[UpdatedByWebService]
		public int PruefungDauer { get; set; }

		[UpdatedByWebService]
		public int PruefungKapitelweise { get; set; }

		[UpdatedByWebService]
		public int PruefungAnzFragen { get; set; }

		[UpdatedByWebService]
		public int PruefungKorrekt { get; set; }

		[UpdatedByWebService]
		public int PruefungKorrektProz { get; set; }

		[UpdatedByWebService]
		public string PruefungBeschreibung { get; set; }

		[UpdatedByWebService]
		public string InAppId { get; set; }

		[UpdatedByWebService]
		public bool AppKostenlos { get; set; }

		[UpdatedByWebService]
		public string GruppenKz { get; set; }

		[UpdatedByWebService]
		public int WerbungIntervall { get; set; }

		[UpdatedByWebService]
		public double PruefungAbLernstand { get; set; }

		[UpdatedByWebService]
		public bool IsAvailable { get; set; }


		public double BereitsMotiviert { get; set; }
	}
	#endregion
#pragma warning restore 1591
}

/*
 * Row type for one summary line of a stored exam result, keyed by an auto-incremented int and tied
 * by the non-null pruefungauswertung_id; HeaderColor is marked Ignore, so it exists only in
 * memory.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

#pragma warning disable 1591
	/// <summary>
	/// Prüfungsauswertungs-Eintrag-DTO / -Tabelle
	/// </summary>
	public class PruefungAuswertungItem : DtoBase
    {
#region Properties
		[PrimaryKey, NotNull, AutoIncrement, Unique]
		public int obj_id { get; set; }

		[NotNull]
		public int pruefungauswertung_id { get; set; }

		public string Name { get; set; }
		public int KapitelNr { get; set; }
		public int AnzahlFragen { get; set; }
		public int BestandenBei { get; set; }
		public int RichtigBeantwortet { get; set; }
		public bool Bestanden { get; set; }

		[Ignore]
		public Xamarin.Forms.Color HeaderColor { get; set; }
#endregion Properties
	}
#pragma warning restore 1591
}

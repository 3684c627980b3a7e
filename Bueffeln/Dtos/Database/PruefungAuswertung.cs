/*
 * Row type for one stored exam result, keyed by an auto-incremented int obj_id, with counts, a
 * pass flag and a SaveTime; the three lists are marked Ignore, so sqlite-net does not store them
 * with the row.
 */
using System.Collections.Generic;

namespace Bueffeln.Dtos.Database
{
    using System.Collections.Generic;
	using Bueffeln.Dtos.Gui;
	using SQLite;
	using Newtonsoft.Json;

#pragma warning disable 1591
	/// <summary>
	/// Prüfungsauswertungs-DTO / -Tabelle
	/// </summary>
	public class PruefungAuswertung : DtoBase
    {
		/// <summary>
		/// Property initializers run before this body, so the lists built there are replaced here;
		/// either way a new object starts with three empty lists.
		/// </summary>
		public PruefungAuswertung()
		{
			Auswertung = new List<PruefungAuswertungItem>();
			Antworten = new List<PruefungAuswertungAntwort>();
			Fragen = new List<FrageState>();
		}

		[PrimaryKey, NotNull, AutoIncrement, Unique]
		public int obj_id { get; set; }

		public string thema_id { get; set; }
		public int AnzahlFragen { get; set; }
		public int BestandenBei { get; set; }
		public int AnzahlFragenRichtig { get; set; }
		public bool Bestanden { get; set; }

		[Ignore]
		public List<FrageState> Fragen { get; set; } = new List<FrageState>();

		[Ignore]
		public List<PruefungAuswertungItem> Auswertung { get; set; } = new List<PruefungAuswertungItem>();

		[Ignore]
		public List<PruefungAuswertungAntwort> Antworten { get; set; } = new List<PruefungAuswertungAntwort>();

		[NotNull]
		public int SaveTime { get; set; }

	}
#pragma warning restore 1591
}

/*
 * Row type for the Frage table in sqlite-net, one row per question keyed by the non-null string
 * obj_id, with thema_id, kapitel_id, unterkapitel_id and theorie_id strings holding the ids it is
 * filed under. Frage_Key, Frage_Suchergebnis and the list item types read the same table through
 * [Table("Frage")].
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

	#pragma warning disable 1591

	/// <summary>
	/// Fragen-DTO / -Tabelle
	/// </summary>
	public class Frage : DtoBase
    {
		[PrimaryKey, NotNull]
		public string obj_id { get; set; }


		/// <summary>
		/// War in Büffeln vermutlich nie in Verwendung, taucht in der Datenbank-View auf und ist immer NULL - Antworten stehen generell in der Antwort-Tabelle.
		/// </summary>
		[System.Obsolete("War in Büffeln vermutlich nie in Verwendung, taucht in der Datenbank-View auf und ist immer NULL - Antworten stehen generell in der Antwort-Tabelle.")]
		public string Antworttext { get; set; }

		public string ErfasstAm { get; set; }

		public string ErfasstVon { get; set; }

		[UpdatedByWebService]
		public string Fragentext { get; set; }

		[UpdatedByWebService]
		public bool IsMultipleChoice { get; set; }

		[UpdatedByWebService]
		public int Nr { get; set; }

		public string thema_id { get; set; }

		[UpdatedByWebService]
		public string kapitel_id { get; set; }

		[UpdatedByWebService]
		public string unterkapitel_id { get; set; }

		/// <summary>
		/// The Column attributes map Hinweis and Punkte to the lowercase columns hinweis and
		/// punkte, so SQL written against this table must use those names.
		/// </summary>
		[UpdatedByWebService]
		[Column("hinweis")]
		public string Hinweis { get; set; }

		[UpdatedByWebService]
		[Column("punkte")]
		public int Punkte { get; set; }

		[UpdatedByWebService]
		public bool IsGrundstoff { get; set; }

		[UpdatedByWebService]
		public bool IsMultipleChoiceExt { get; set; }

		[UpdatedByWebService]
		public int MultipleChoiceExtAnz { get; set; }

		[UpdatedByWebService]
		public string OrgId { get; set; }

		/// <summary>
		/// sqlite-net stores the enum as its integer value, so ImageSwipe is saved as 11.
		/// </summary>
		[UpdatedByWebService]
		public FragenTyp Fragentyp { get; set; }

		[UpdatedByWebService]
		public string theorie_id { get; set; }

		public int FrageAktualisiertAm { get; set; }
	}
#pragma warning restore 1591

}

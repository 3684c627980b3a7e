/*
 * Row type for one answer in a stored exam result: an auto-incremented int key, a non-null
 * pruefungauswertung_id of the same int type as PruefungAuswertung.obj_id, the non-null frage_id,
 * Nr and ResolveParams.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

#pragma warning disable 1591
	/// <summary>
	/// Prüfungsauswertungs-Antwort-DTO / -Tabelle
	/// </summary>
	public class PruefungAuswertungAntwort : DtoBase
	{
#region Properties
		[PrimaryKey, NotNull, AutoIncrement, Unique]
		public int obj_id { get; set; }

		[NotNull]
		public int pruefungauswertung_id { get; set; }
		[NotNull]
		public string frage_id { get; set; }
		public int Nr { get; set; }

		/// <summary>
		/// Held as plain text; nothing in this class parses or checks it.
		/// </summary>
		public string ResolveParams { get; set; } // "sub": ["e29254f5-2b20-4d23-9bbb-57e5360ec82c","b7f4b076-0b98-4df7-b447-3702ec3824a0"], "sort": ["2fbb2d0b-52f4-4b12-8a20-aeddf61d50f1","cd265727-79b6-467b-9634-e27c0f5465dd","ef9ea0a6-9f1c-43ba-a7f4-4922021eae36"], "set": ["306c5b39-2176-40a4-9c19-71e7437f417e","43da2b4c-4a22-4b21-b3a5-ba5b80cc4d0d","461c52d4-5b54-4ab9-90e4-c7e3157b75db"], "multi": ["2fbb2d0b-52f4-4b12-8a20-aeddf61d50f1","43da2b4c-4a22-4b21-b3a5-ba5b80cc4d0d"], "fragenTyp": 14

#endregion Properties
	}
#pragma warning restore 1591
}

/*
 * Row type for the Legal table: a string obj_id key, a Bezeichnung, the Text and an
 * Aenderungsdatum held as an int, all but the key marked UpdatedByWebService.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

#pragma warning disable 1591
	#region Legal

	/// <summary>
	/// AGB-DTO / -Tabelle
	/// </summary>
	public class Legal : DtoBase
    {
		[PrimaryKey, NotNull]
		public string obj_id { get; set; }

		[UpdatedByWebService]
		public string Bezeichnung { get; set; }

		[UpdatedByWebService]
		public int Aenderungsdatum { get; set; }

		[UpdatedByWebService]
		public string Text { get; set; }

	}
	#endregion
#pragma warning restore 1591
}

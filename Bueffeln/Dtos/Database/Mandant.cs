/*
 * Row type for the Mandant table: a non-null string obj_id key with a Bezeichnung and an Icon_id,
 * both marked UpdatedByWebService.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

#pragma warning disable 1591
	#region Mandant

	/// <summary>
	/// Mandanten-DTO / -Tabelle
	/// </summary>
	public class Mandant : DtoBase
    {
		[PrimaryKey, NotNull]
		public string obj_id { get; set; }

		[UpdatedByWebService]
		public string Bezeichnung { get; set; }
		[UpdatedByWebService]
		public string Icon_id { get; set; }

	}
	#endregion
#pragma warning restore 1591
}

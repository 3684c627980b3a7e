/*
 * Row type for the TheorieKapitel table; unlike most row types here it does not derive from
 * DtoBase, and its thema_id is the one field besides the key without UpdatedByWebService.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

	#pragma warning disable 1591
	public class TheorieKapitel
	{
		[PrimaryKey, NotNull]
		public string obj_id { get; set; }

		[UpdatedByWebService]
		public int Nr { get; set; }

		[UpdatedByWebService]
		public string Bezeichnung { get; set; }

		[UpdatedByWebService]
		public bool hasUnterkapitel { get; set; }

		[UpdatedByWebService]
		public bool isAktiv { get; set; }

		public string thema_id { get; set; }
	}
	#pragma warning restore 1591
}

/*
 * Row type for the Gebiet table: a non-null string obj_id key plus Bezeichnung and Icon_id, both
 * marked UpdatedByWebService.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

#pragma warning disable 1591
	public class Gebiet : DtoBase
    {
		[PrimaryKey, NotNull]
		public string obj_id { get; set; }

		[UpdatedByWebService]
		public string Bezeichnung { get; set; }

		[UpdatedByWebService]
		public string Icon_id { get; set; }

	}
#pragma warning restore 1591
}

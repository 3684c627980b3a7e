/*
 * One row per question id in frage_id, with the flag and the SaveTime integer stored in the
 * lowercase columns isgemerkt and savetime.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

#pragma warning disable 1591
	public class GemerkteFrage : DtoBase
    {
		[PrimaryKey, NotNull, Unique]
		public string frage_id { get; set; }

		[Column("isgemerkt")]
		public bool IsGemerkt { get; set; }

		[Column("savetime")]
		public int SaveTime { get; set; }

	}
#pragma warning restore 1591
}

/*
 * The key is thema_id, not obj_id, so the table holds at most one Mail per thema_id.
 */
namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

#pragma warning disable 1591
	public class ServiceEmail : DtoBase
    {
		public string obj_id { get; set; }

		[PrimaryKey, NotNull]
		public string thema_id { get; set; }

		public string Mail { get; set; }

	}
#pragma warning restore 1591
}

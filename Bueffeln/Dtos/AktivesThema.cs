/*
 * Maps rows of the SQLite AktivesThema table, keyed by thema_id alone.
 */
using SQLite;

namespace Bueffeln.Dtos
{
    [Table("AktivesThema")]
    public class AktivesThema : DtoBase
    {
        [Column("thema_id"), PrimaryKey, NotNull]
        public string thema_id { get; set; }
    }
}

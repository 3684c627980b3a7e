/*
 * Maps the SQLite Version table, which stores one version string per string id.
 */
using SQLite;

namespace Bueffeln.Dtos
{
    [Table("Version")]
    public class Version : DtoBase
    {
        [Column("id"), PrimaryKey, NotNull]
        public string id { get; set; }
        [Column("version"), NotNull]
        public string version { get; set; }
    }
}

using SQLite;

namespace Bueffeln.Dtos
{
    /// <summary>
    /// One row per exception key; the key is the primary key, so a key is stored only once.
    /// </summary>
    public class ReportedException : DtoBase
    {
        [PrimaryKey, NotNull]
        public string ExceptionKey { get; set; }
    }
}

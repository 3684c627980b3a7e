/*
 * Maps rows of the SQLite Tageswerte table. Each row has an auto-increment id, a save time,
 * correct and false counts, and a score, all marked NotNull.
 */
using SQLite;

namespace Bueffeln.Dtos
{
    [Table("Tageswerte")]
    public class Tageswert : DtoBase
    {
        private int saveTime;
        private int correct;
        private int _false;
        private double score;

        [Column("id"), PrimaryKey, NotNull, AutoIncrement, Unique]
        public int id { get; set; }

        [Column("savetime"), NotNull]
        public int Savetime
        {
            get { return saveTime; }
            set { RaisePropertyChanged(value, ref saveTime); }
        }

        [Column("correct"), NotNull]
        public int Correct
        {
            get { return correct; }
            set { RaisePropertyChanged(value, ref correct); }
        }

        /// <summary>
        /// The backing field is _false because false is a C# keyword; the column name is still
        /// "false".
        /// </summary>
        [Column("false"), NotNull]
        public int False
        {
            get { return _false; }
            set { RaisePropertyChanged(value, ref _false); }
        }

        [Column("score"), NotNull]
        public double Score
        {
            get { return score; }
            set { RaisePropertyChanged(value, ref score); }
        }

        /// <summary>
        /// Ignore keeps IsNew out of the table, so rows loaded back from the database read it as
        /// false.
        /// </summary>
        [Ignore]
        public bool IsNew { get; set; }
    }
}

/*
 * Maps rows of the SQLite Scores table. Because id auto-increments and frage_id is not unique, one
 * question can have many rows. Setters pass the value and backing field to RaisePropertyChanged.
 */
using Bueffeln.Dtos.Enums;
using SQLite;

namespace Bueffeln.Dtos
{
    [Table("Scores")]
    public class Score : DtoBase
    {
        private double scoreVal;
        private int saveTime;
        private int syncedFlag;
        private Lernalgorithmus? lernalgorithmus;

        [Column("id"), PrimaryKey, NotNull, AutoIncrement, Unique]
        public int id { get; set; }

        [Column("frage_id"), NotNull]
        public string frage_id { get; set; }

        [Column("savetime"), NotNull]
        public int SaveTime
        {
            get { return saveTime; }
            set { RaisePropertyChanged(value, ref saveTime); }
        }

        [Column("score")]
        public double ScoreVal
        {
            get { return scoreVal; }
            set { RaisePropertyChanged(value, ref scoreVal); }
        }

        /// <summary>
        /// With no Column attribute, sqlite-net uses the property name SyncedFlag as the column
        /// name.
        /// </summary>
        public int SyncedFlag
        {
            get { return syncedFlag; }
            set { RaisePropertyChanged(value, ref syncedFlag); }
        }

        /// <summary>
        /// A nullable enum, so rows may leave this empty, unlike the NotNull columns.
        /// </summary>
        public Lernalgorithmus? Lernalgorithmus
        {
            get { return lernalgorithmus; }
            set { RaisePropertyChanged(value, ref lernalgorithmus); }
        }
    }
}

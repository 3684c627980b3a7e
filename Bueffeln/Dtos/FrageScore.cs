/*
 * Declares three row shapes that use the FrageScore table name: a per-question score record keyed
 * by frage_id, a class with three count properties, and a one-property Score result. FrageScore
 * passes each new value and its backing field to the base class's RaisePropertyChanged helper.
 */
using Bueffeln.Dtos;
using SQLite;

namespace Bueffeln.Dtos
{
    [Table("FrageScore")]
    public class FrageScore : DtoBase
    {
        private int followUpDate;
        private double score;
        private int correctInRow;

        /// <summary>
        /// Primary key and Unique together allow at most one row per frage_id.
        /// </summary>
        [PrimaryKey, NotNull, Unique]
        public string frage_id { get; set; }

        [Column("followUpDate")]
        public int FollowUpDate
        {
            get { return followUpDate; }
            set { RaisePropertyChanged(value, ref followUpDate); }
        }

        [Column("score")]
        public double Score
        {
            get { return score; }
            set { RaisePropertyChanged(value, ref score); }
        }

        [Column("correctInRow")]
        public int CorrectInRow
        {
            get { return correctInRow; }
            set { RaisePropertyChanged(value, ref correctInRow); }
        }
    }

    [Table("FrageScore")]
    public class FrageScore_Statistik : DtoBase
    {
        public int FragenCount_Richtig { get; set; }
        public int FragenCount_TeilweiseRichtig { get; set; }
        public int FragenCount_Falsch { get; set; }
    }

    public class Query_Score : DtoBase
    {
        public double Score { get; set; }
    }
}

namespace Bueffeln.Controls
{
    /// <summary>
    /// One day of the BarDiagramView: Nr is the slot from 1, Score the learning progress as a
    /// fraction (0.25 is drawn as 25), Label1 and Label2 the two lines under the bar.
    /// </summary>
    public class BarDiagramData
    {
        public int Nr { get; set; }

        public int Correct { get; set; }

        public int Incorrect { get; set; }

        public double Score { get; set; }

        /// <summary>
        /// Written by the diagram while drawing: the score of the day before.
        /// </summary>
        public double ScoreBefore { get; set; }

        public string Label1 { get; set; }

        public string Label2 { get; set; }
    }
}

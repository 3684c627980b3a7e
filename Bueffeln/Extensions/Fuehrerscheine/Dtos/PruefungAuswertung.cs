using SQLite;

namespace Bueffeln.Extensions.Fuehrerscheine.Dtos
{
	/// <summary>
	/// Reuses the stored result columns under penalty names; a penalty value is therefore saved in
	/// the column named for correct answers.
	/// </summary>
	[Table("PruefungAuswertung")]
	public class PruefungAuswertungFehlerpunkte : Bueffeln.Dtos.Database.PruefungAuswertung
	{
		/// <summary>
		/// The Maximum of Errorpoints
		/// </summary>
        [Ignore]
        public int MaximaleFehlerpunkte { get => this.BestandenBei; set => this.BestandenBei = value; }

		/// <summary>
		/// The Errorpoints
		/// </summary>
        [Ignore]
        public int Fehlerpunkte { get => this.AnzahlFragenRichtig; set => this.AnzahlFragenRichtig = value; }
	}

	/// <summary>
	/// Same column reuse for each chapter row: error points go into RichtigBeantwortet and the
	/// maximum into BestandenBei.
	/// </summary>
	[Table("PruefungAuswertungItem")]
	public class PruefungAuswertungItemFehlerpunkte : Bueffeln.Dtos.Database.PruefungAuswertungItem
	{
		/// <summary>
		/// The Maximum of Errorpoints for the Chapter
		/// </summary>
        [Ignore]
        public int MaximaleFehlerpunkte { get => this.BestandenBei; set => this.BestandenBei = value; }

		/// <summary>
		/// The Errorpoints for the chapter
		/// </summary>
        [Ignore]
        public int Fehlerpunkte { get => this.RichtigBeantwortet; set => this.RichtigBeantwortet = value; }
	}

    /// <summary>
    /// Pool entry with its points and flags, filled from the columns of the query in
    /// FuehrerscheinFrageAccess.
    /// </summary>
    public class Pruefungsfrage : Bueffeln.Dtos.Database.Frage_Suchergebnis
    {
        [Column("punkte")]
        public int Punkte { get; set; }

        public bool IsGrundstoff { get; set; }

        public bool IsVideo { get; set; }

        public bool IsBild { get; set; }

    }

}

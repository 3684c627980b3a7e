namespace Bueffeln.Dtos.Database
{
	using SQLite;

	/// <summary>
	/// Wir zeigen meistens immer nur zwei Spalten an - daher verwenden wir eine eigenes Anzeige-Datenobjekt für die jeweilige Listenansicht.
	/// </summary>
	[Table("Frage")]
	public class FragenStatistikDetailItem : DtoBase
	{
		/// <summary>
		/// These names differ from Frage (FrageId, Frage), so the query must alias its columns to
		/// these names.
		/// </summary>
		public string FrageId { get; set; }

		public string Frage { get; set; }

		public int Nr { get; set; }

		public string OrgId { get; set; }

		public double Score { get; set; }

		/// <summary>
		/// This holds FragenTyp as a plain int, to be compared against (int)FragenTyp values.
		/// </summary>
		public int Fragentyp { get; set; }
	}
}

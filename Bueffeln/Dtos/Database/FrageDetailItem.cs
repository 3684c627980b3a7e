namespace Bueffeln.Dtos.Database
{
	using SQLite;

	/// <summary>
	/// Wir zeigen meistens immer nur zwei Spalten an - daher verwenden wir eine eigenes Anzeige-Datenobjekt für die jeweilige Listenansicht.
	/// </summary>
	[Table("Frage")]
	public class FrageDetailItem : DtoBase
	{
        /// <summary>
        /// This maps onto the Frage table for a query that needs only a few columns. Every column
        /// name must match a column the query returns.
        /// </summary>
        public string frage_id { get; set; }

		public string antwort_id { get; set; }

		public string Text { get; set; }

		/// <summary>
		/// The image bytes are loaded with the row. BildFileName and BildContentType describe those
		/// same bytes.
		/// </summary>
		public byte[] Bild { get; set; }

		public string BildFileName { get; set; }
		
		public string BildContentType { get; set; }

		public string Hinweis { get; set; }
	}
}

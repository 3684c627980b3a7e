namespace Bueffeln.Dtos.Database
{
	using SQLite;

	/// <summary>
	/// Wir zeigen meistens immer nur zwei Spalten an - daher verwenden wir eine eigenes Anzeige-Datenobjekt für die jeweilige Listenansicht.
	/// </summary>
	[Table("Frage")]
	public class FragenListItem : DtoBase
	{
        /// <summary>
        /// This is a display projection over the Frage table. Its property names must match the
        /// column aliases in the select.
        /// </summary>
        public string frage_id { get; set; }

		public string Text { get; set; }

		public byte[] Bild { get; set; }
        
		public byte[] Audio { get; set; }

        /// <summary>
        /// This marks a question shown without purchase.
        /// </summary>
        public bool Free { get; set; }
    }
}

namespace Bueffeln.Dtos.Database
{
	using SQLite;

	/// <summary>
	/// Spezial-Klasse, die nur für eine Auswertung anhand der Frage-Tabelle verwendet wird.
	/// </summary>
	[Table("Frage")]
	public class Frage_AnzahlFragen
	{
		/// <summary>
		/// This holds only the result of a count query over Frage. It is not a table row shape.
		/// </summary>
		public int FragenCount { get; set; }
	}
}

namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;

	#pragma warning disable 1591

	/// <summary>
	/// Kleines Hilfs-Objekt für DTO-Rückgaben, die an den Webservice gehen und von dort nur ein Int-Ergebnis zurückgeben - dann auch nur für die Kompatibilität benötigt.
	/// </summary>
	public class IntResult
    {
		/// <summary>
		/// This wraps a single int so that web service calls returning only a number share one
		/// shape.
		/// </summary>
		public int Value { get; set; }

	}

	#pragma warning restore 1591
}

namespace Bueffeln
{
	/// <summary>
	/// Infos darüber, welche API-Abfrage aufgerufen werden soll
	/// </summary>
	public enum AbfrageModus
	{
		/// <summary>
		/// The explicit values keep the mode numbers stable.
		/// </summary>
		Lernsystem = 0,
		Suche = 1,
		Pruefungsmodus = 2,
		EinzelFrage = 3,
	}
}

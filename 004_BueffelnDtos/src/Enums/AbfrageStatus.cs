namespace Bueffeln.Dtos.Enums
{
	/// <summary>
	/// Infos darüber, welche API-Abfrage aufgerufen werden soll
	/// </summary>
	public enum AbfrageStatus
	{
		/// <summary>
		/// The members have no explicit numbers, so reordering them changes any stored value.
		/// </summary>
		Open,
		Edited,
		SelectResult,
		Resolved,
		Closed
	}
}

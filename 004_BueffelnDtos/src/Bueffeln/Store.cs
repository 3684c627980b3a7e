namespace Bueffeln
{
	public enum Store
{
	/// <summary>
	/// Unbekannt, at 0, is the default value.
	/// </summary>
	Unbekannt = 0,
	GooglePlay = 1,
	Amazon = 2,
	AmazonUnderground = 3,
	iTunes = 4,
	Windows = 5,
	WIN8Phone = 6
}
}

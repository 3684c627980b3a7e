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
	WIN8Phone = 6,
	Unknown = 7,
	NotUsedInAndroid = 8,
	GooglePlayStore = 9,
	Microsoft = 10,
	Apple = 11,
	AmazonAppstore = 12,
	HuaweiAppGallery = 13,
	Intern = 14,
}
}

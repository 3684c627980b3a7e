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
	NotUsedInAndroid = 7,
	HuaweiAppGallery = 8,
	Intern = 9,
	// Names that other parts of the app use for the same stores.
	Unknown = Unbekannt,
	GooglePlayStore = GooglePlay,
	Android = GooglePlay,
	AmazonAppstore = Amazon,
	Apple = iTunes,
	iOS = iTunes,
	Microsoft = Windows,
}
}

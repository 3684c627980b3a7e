namespace Bueffeln.Dtos.Enums
{
	public enum WebServiceDeviceType
{
	/// <summary>
	/// Alle is -1, meaning every device type.
	/// </summary>
	Alle = -1,
	IPhone = 0,
	Android = 1,
	Windows = 2,
	Amazon = 3,
	WIN8Phone = 4,
	Blackberry = 5,
	Kindle = 6,
	Mac = 7,
	Web = 8,
	Unknown = 9,
	Desktop = 10,
	// Another name for the same device type.
	iOS = IPhone,
}
}

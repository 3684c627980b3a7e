namespace Bueffeln.Dtos.Enums
{
	/// <summary>
	/// These are implicit values starting at 0 with Default.
	/// </summary>
	public enum LogoutInfo
	{
    	/// <summary>
    	/// The default
    	/// </summary>
    	Default,
		AccountGeloescht,
		Logout,
		UserNotFound,
		UserTokenNotFound,
    	SetHash,
    	BothLogouts,
    	// Names that other parts of the app use for the same reasons.
    	Unknown = Default,
    	User = Logout,
    	Account_Gelöscht = AccountGeloescht,
    	DeleteProfile = AccountGeloescht,
    	UserDelete = UserNotFound,
    	AnotherUserLogin = UserTokenNotFound,
    	WebServiceAccess = UserTokenNotFound,
    	NeuLogin = UserTokenNotFound,
	}
}

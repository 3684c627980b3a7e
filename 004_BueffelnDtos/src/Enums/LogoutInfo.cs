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
    	AnotherUserLogin,
    	UserDelete,
	}
}

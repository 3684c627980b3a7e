namespace Bueffeln.Dtos.Enums
{
	/// <summary>
	/// Jedes WebServiceSyncResult-Objekt hat die Info, ob das Sync funktioniert hat, zum Beispiel NothingToSync 
	/// </summary>
	public enum WebServiceSyncResultType
	{
    	/// <summary>
    	/// The success
    	/// </summary>
    	Success,
    	/// <summary>
    	/// The nothing to sync
    	/// </summary>
    	NothingToSync,
    	/// <summary>
    	/// The false account
    	/// </summary>
    	FalseAccount,
    	/// <summary>
    	/// The error
    	/// </summary>
    	Error,
    	// Names that other parts of the app use for the same results.
    	NoNewItems = NothingToSync,
    	Successful = Success,
    	OK = Success,
    	success = Success,
    	ErrorOnline = FalseAccount,
    	NothingToDo = NothingToSync,
    	ExistingUser = Success,
    	NewUserAcceptTermsAndSelectedFree = NothingToSync,
    	Error_WrongPassword = FalseAccount,
	}
}

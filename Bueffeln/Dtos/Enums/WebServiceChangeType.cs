namespace Bueffeln.Dtos.Enums
{
	public enum WebServiceChangeType
	{
    	/// <summary>
    	/// The new
    	/// </summary>
    	New = 0,
    	/// <summary>
    	/// The edit
    	/// </summary>
    	Edit = 1,
    	/// <summary>
    	/// The delete
    	/// </summary>
    	Delete = 2
	}
}

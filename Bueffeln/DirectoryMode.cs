namespace Bueffeln
{
	/// <summary>
	/// The values are explicit, so a stored mode keeps its meaning.
	/// </summary>
	public enum DirectoryMode
    {
    	/// <summary>
    	/// The documents
    	/// </summary>
    	Documents = 0,
    	/// <summary>
    	/// The old score database location
    	/// </summary>
    	OldScoreDBLocation = 1,
    	/// <summary>
    	/// The personal application folder
    	/// </summary>
    	PersonalAppFolder = 2,
    	Download = 3,
    	// Names that other parts of the app use for the same folder.
    	Database = PersonalAppFolder,
    	Data = PersonalAppFolder,
    }
}

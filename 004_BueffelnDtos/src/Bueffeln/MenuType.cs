namespace Bueffeln
{
	/// <summary>
	/// The values are implicit, in declaration order from 0.
	/// </summary>
	public enum MenuType
	{
    	/// <summary>
    	/// The menu
    	/// </summary>
    	Menu,
    	/// <summary>
    	/// The back button
    	/// </summary>
    	BackButton,
    	/// <summary>
    	/// The no menu
    	/// </summary>
    	NoMenu,
    	/// <summary>
    	/// The menu and close overlay
    	/// </summary>
    	MenuAndCloseOverlay,
    	/// <summary>
    	/// The return button
    	/// </summary>
    	ReturnButton,
    	/// <summary>
    	/// The close overlay
    	/// </summary>
    	CloseOverlay
    }
}

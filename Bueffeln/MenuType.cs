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
    	CloseOverlay,
    	SearchButton,
    	DataBaseUpdateButton,
    	Unknown,
    	Background,
    	Header,
    	ProgressOverlay,
    	Pruefung,
    	Classic,
    	AppHeader,
    	Impressum,
    	Fragen,
    	Exit,
    	OneThema,
    	BACKBUTTON,
    	// Names that other parts of the app use for the same types.
    	Back = BackButton,
    	BackOnly = BackButton,
    	Backbutton = BackButton,
    	Zurueck = BackButton,
    	HeaderWithBackButtonAndIcon = BackButton,
    	MenuButton = Menu,
    	Default = Menu,
    	None = NoMenu,
    	Close = CloseOverlay,
    }
}

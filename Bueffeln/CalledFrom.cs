namespace Bueffeln
{
	/// <summary>
	/// This records the screen that opened a view. The values are implicit, with None as 0, so new
	/// entries belong at the end to keep existing numbers.
	/// </summary>
	public enum CalledFrom
	{
    	/// <summary>
    	/// The none
    	/// </summary>
    	None,
    	/// <summary>
    	/// The application start
    	/// </summary>
    	AppStart,
    	/// <summary>
    	/// The themen auswahl view
    	/// </summary>
    	ThemenAuswahlView,
    	/// <summary>
    	/// The menu
    	/// </summary>
    	Menu,
		/// <summary>
		/// The lernen view
		/// </summary>
		LernenView,
    	/// <summary>
    	/// The start view
    	/// </summary>
    	StartView,
    	/// <summary>
    	/// The message box support view
    	/// </summary>
    	MessageBoxSupportView,
    	/// <summary>
    	/// The register view
    	/// </summary>
    	RegisterView,
    	/// <summary>
    	/// The themen hinzufuegen view
    	/// </summary>
    	ThemenHinzufuegenView,
    	/// <summary>
    	/// The thema information view
    	/// </summary>
    	ThemaInfoView,
    	/// <summary>
    	/// The fragen statistik detail view
    	/// </summary>
    	FragenStatistikDetailView,
    	/// <summary>
    	/// The pruefung ergebnis view
    	/// </summary>
    	PruefungErgebnisView,
    	/// <summary>
    	/// The pruefung view
    	/// </summary>
    	PruefungView,
    	/// <summary>
    	/// The suche view
    	/// </summary>
    	SucheView,
    	/// <summary>
    	/// The frage view
    	/// </summary>
    	FrageView,
    	/// <summary>
    	/// The meine gebiete view
    	/// </summary>
    	MeineGebieteView,
    	/// <summary>
    	/// The profil view
    	/// </summary>
    	ProfilView,
    	/// <summary>
    	/// The login view
    	/// </summary>
    	LoginView,
    	KapitelListView,
    	Uebersicht,
    	UebersichtStationView,
    	ModalDetailView,
    	Shared,
    	Notifications,
    	KategorieView,
    	OhneThemaModel,
    	AdminView,
    	Thema,
    	ThemaView,
    	ThemaInside,
    	Update,
    	RepairDatabase,
    	Navigation,
    	PasswordReset,
    	Game,
    	PruefungModusLernenButtonCalled,
    	// Names that other parts of the app use for the same callers.
    	Unknown = None,
    	Aktuell = None,
    	Leer = None,
    	NichtCalled = None,
    	FirstStartpage = AppStart,
    	WelcomeScreen = AppStart,
    	FirstStartsetup = AppStart,
    	ThemenAuswahl = ThemenAuswahlView,
    	FromThemenAuswahlView = ThemenAuswahlView,
    	ChooseThema = ThemenAuswahlView,
    	Themenuebersicht = ThemenAuswahlView,
    	MenuView = Menu,
    	MainMenu = Menu,
    	MenuItemCalled = Menu,
    	ThemaDetailView = ThemaInfoView,
    	FromThemaDownload = ThemaInfoView,
    	Pruefung = PruefungView,
    	PruefungCalled = PruefungView,
    	PruefungsmodusView = PruefungView,
    	CalledFromFrageView = FrageView,
    	MeineGebiete = MeineGebieteView,
    	ProfileView = ProfilView,
    	CalledFromEMailAendernView = ProfilView,
    	CalledFromPasswortVergessenView = LoginView,
    	KapitelUebersicht = KapitelListView,
    }
}

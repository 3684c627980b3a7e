namespace Bueffeln
{
	/// <summary>
	/// Infos darüber, welche API-Abfrage aufgerufen werden soll
	/// </summary>
	public enum AbfrageModus
	{
		/// <summary>
		/// The explicit values keep the mode numbers stable.
		/// </summary>
		Lernsystem = 0,
		Suche = 1,
		Pruefungsmodus = 2,
		EinzelFrage = 3,
		// Names that other parts of the app use for the same modes. Lernsystem: learning with the
		// learning algorithm; Suche: a list from the search; EinzelFrage: a list opened from the
		// learning view (bookmarks); Pruefungsmodus: an exam and its review. FrageHandler saves
		// answers in the three default_ modes, which are all modes but the exam.
		Lernen = Lernsystem,
		Lernumgebung = Lernsystem,
		Normal = Lernsystem,
		Standard = Lernsystem,
		STANDARD = Lernsystem,
		Unterkapitel = Lernsystem,
		Einzeln = Lernsystem,
		default_Queried = Lernsystem,
		Lieblingsfragen = Suche,
		Freietexteingabe = Suche,
		default_Fragebogen = Suche,
		FragenUndAntworten = EinzelFrage,
		Ansehen = EinzelFrage,
		Gemerkt = EinzelFrage,
		GemerktLernen = EinzelFrage,
		default_SmartPlus1Day = EinzelFrage,
		Pruefung = Pruefungsmodus,
		pruefung = Pruefungsmodus,
		Pruefungsfragen = Pruefungsmodus,
		Pruefungssimulation = Pruefungsmodus,
		Exam = Pruefungsmodus,
		default_Prüfung = Pruefungsmodus,
	}
}

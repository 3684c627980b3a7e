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
		Lernumgebung = 4,
		default_Queried = 5,
		default_Prüfung = 6,
		default_SmartPlus1Day = 7,
		default_Fragebogen = 8,
		FragenUndAntworten = 9,
		Freietexteingabe = 10,
		Pruefungssimulation = 11,
		Pruefungsfragen = 12,
		Pruefung = 13,
		pruefung = 14,
		Standard = 15,
		Einzeln = 16,
		Lernen = 17,
		Ansehen = 18,
		Unterkapitel = 19,
		Gemerkt = 20,
		Normal = 21,
		GemerktLernen = 22,
		Exam = 23,
		Lieblingsfragen = 24,
		STANDARD = 25,
	}
}

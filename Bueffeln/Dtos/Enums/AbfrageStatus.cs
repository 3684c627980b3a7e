namespace Bueffeln.Dtos.Enums
{
	/// <summary>
	/// Infos darüber, welche API-Abfrage aufgerufen werden soll
	/// </summary>
	public enum AbfrageStatus
	{
		/// <summary>
		/// The members have no explicit numbers, so reordering them changes any stored value.
		/// </summary>
		Open,
		Edited,
		SelectResult,
		Resolved,
		Closed,
		// Names that other parts of the app use for the same states: Open is a new question,
		// Edited holds saved input (FrageStateHandler.SaveUserInput), SelectResult waits for the
		// learner to judge a free-text answer (SelectResult), Resolved is graded (the resolvers).
		Frage_nichtBeantwortet = Open,
		Offen = Open,
		offen = Open,
		NeueFrage = Open,
		Unfinished = Edited,
		Save = Edited,
		GegebeneAntwortenSpeichern = Edited,
		UserInputGegeben = Edited,
		NichtGeloest = Edited,
		Frage_falschBeantwortet = Edited,
		Selected = SelectResult,
		Frage_vomUserAlsRichtigGewertet = SelectResult,
		Answered = Resolved,
		Geloest = Resolved,
		Beantwortet = Resolved,
		AntwortKorrekt = Resolved,
		AntwortFalsch = Resolved,
		Frage_vomUserAlsFalschGewertet = Resolved,
		Abgeschlossen = Closed,
		BeantwortetKorrigiert = Closed,
	}
}

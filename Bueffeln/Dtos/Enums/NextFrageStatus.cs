namespace Bueffeln.Dtos.Enums
{
	/// <summary>
	/// NextFrageStatus
	/// Nur ein interner Status für die Suche der nächsten Frage
	/// </summary>
	public enum NextFrageStatus
	{
		/// <summary>
		/// None, at 0, is the starting state before any search.
		/// </summary>
		None,
		FrageGeladenAusListe,
		FrageGeladenAusFaelligenFragen,
		FrageGeladenAusNichtFaelligenFragen,
		AlleFragenGelernt,
		/// <summary>
		/// No question could be loaded.
		/// </summary>
		Error,
		// Names that FrageReihenfolgeHandler and FrageViewModel use for the same states.
		Generated = FrageGeladenAusListe,
		OK = FrageGeladenAusListe,
		Due = FrageGeladenAusFaelligenFragen,
		RepeatAnswer = FrageGeladenAusNichtFaelligenFragen,
		NoFollowUpAvailable_NotAllFragenLearned = FrageGeladenAusNichtFaelligenFragen,
		Done = AlleFragenGelernt,
		FollowUpIntervall = AlleFragenGelernt,
		NoActiveFragen = Error,
	}
}

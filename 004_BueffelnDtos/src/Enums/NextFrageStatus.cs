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
		Generated,
		Error,
		Done,
		Due,
		RepeatAnswer,
		OK,
		NoActiveFragen,
		NoFollowUpAvailable_NotAllFragenLearned,
		FollowUpIntervall,
	}
}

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
		Frage_falschBeantwortet,
		Frage_nichtBeantwortet,
		Frage_vomUserAlsRichtigGewertet,
		Frage_vomUserAlsFalschGewertet,
		Beantwortet,
		BeantwortetKorrigiert,
		AntwortFalsch,
		AntwortKorrekt,
		Answered,
		Unfinished,
		Selected,
		Abgeschlossen,
		Geloest,
		Offen,
		GegebeneAntwortenSpeichern,
		Save,
		offen,
		UserInputGegeben,
		NeueFrage,
		NichtGeloest,
	}
}

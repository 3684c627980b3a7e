namespace Bueffeln
{
	/// <summary>
	/// The numbers have a gap from 6 to 10, and ImageSwipe begins at 11.
	/// </summary>
	public enum FragenTyp
{
	Undefined = 0,
	MultipleChoice = 1,
	Freitext = 2,

	Input = 3,
	Select = 4,
	Zuordnung = 5,

	ImageSwipe = 11,
	AnswerVariation = 12,
	ImageSelection = 13,
	MultiImageSelection = 14,
	TextSequenz = 15,
	SwipePool = 16,
	SwipePoolLetters = 17,
	Single = 18,
	// The drop-down gap text, whose options are AntwortAuswahl rows.
	AntwortAuswahl = Select,
}
}

namespace Bueffeln
{
	public enum SoundType
{
	/// <summary>
	/// The explicit values keep sound IDs stable.
	/// </summary>
	CorrectSound = 0,
	WrongSound = 1,
	NextFrageSound = 2,
	FragegemerktSound = 3,
	FrageNichtmehrMerkenSound = 4,
	MarkAnswer = 5,
	Button = 6,
	Toggle = 7,
	Accordion = 8,
	WishSound = 9,
	Motivation = 10,
	Correct = 11,
	False = 12,
	Wichtig = 13,
	Warning = 14,
	ClickSoundSoft = 15,
	ZuklappenImGroßen = 16,
	SwitchBox = 17,
	MarkiereAntwort = 18,
	Next = 19,
	NewVersionAvaiable = 20,
}
}

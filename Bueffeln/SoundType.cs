/*
 * Sound kinds with explicit values 0 to 12, followed by alias names; each alias equals its target,
 * so Falsch == WrongSound == 1.
 */
namespace Bueffeln
{
	public enum SoundType
{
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
	Warning = 11,
	LaserSchuss = 12,
	// Names that other parts of the app use for the same sounds.
	Correct = CorrectSound,
	/// <summary>
	/// Several names share one value, so ToString on it may give any of them; compare values, not
	/// names.
	/// </summary>
	Richtig = CorrectSound,
	False = WrongSound,
	Falsch = WrongSound,
	Next = NextFrageSound,
	Pageflip = NextFrageSound,
	Wichtig = FragegemerktSound,
	Favourite = FragegemerktSound,
	FavouriteRemove = FrageNichtmehrMerkenSound,
	MarkiereAntwort = MarkAnswer,
	Antwort = MarkAnswer,
	ClickSoundSoft = Button,
	ButtonClicked = Button,
	Klick = Button,
	ButtonTone3 = Button,
	SwitchBox = Toggle,
	ZuklappenImGroßen = Accordion,
	NewVersionAvaiable = Motivation,
}
}

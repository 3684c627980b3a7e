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
	Motivation = 10
}
}

namespace Bueffeln
{
	/// <summary>
	/// ChangeFrageNext, at 3, uses the next question's type whether or not that card is active.
	/// </summary>
	public enum KarteEbene
    {
		/// <summary>
		/// The before
		/// </summary>
		Before = 0,

		/// <summary>
		/// The current
		/// </summary>
		Current = 1,

		/// <summary>
		/// The next
		/// </summary>
		Next = 2,

		/// <summary>
		/// The Next Card (independent from ativ or not) and use Fragentyp of NextFrage Fragentyp
		/// </summary>
		ChangeFrageNext = 3,

		// Names FrageViewModel uses for the same cards: middle, right, left, and the card after
		// the next one, written when the page turns forward.
		Primaer = Current,
		Sekundaer = Next,
		Tertiaer = Before,
		Quartaer = ChangeFrageNext
	}
}

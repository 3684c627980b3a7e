namespace Bueffeln.Dtos.Enums
{
	/// <summary>
	/// This starts at 1, so default(MenuItemType) is 0 and matches no member.
	/// </summary>
	public enum MenuItemType
	{
		Global = 1,
		Themenspezifisch = 2,
		// Names that other parts of the app use for the same item types.
		IndependentMenuItem = Global,
		Home = Global,
		MenuItemInsideGroup = Themenspezifisch,
		Innerhalb_Thema = Themenspezifisch,
	}
}

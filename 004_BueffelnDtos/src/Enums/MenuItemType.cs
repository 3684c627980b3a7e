namespace Bueffeln.Dtos.Enums
{
	/// <summary>
	/// This starts at 1, so default(MenuItemType) is 0 and matches no member.
	/// </summary>
	public enum MenuItemType
	{
		Global = 1,
		Themenspezifisch = 2,
		MenuItemInsideGroup = 3,
		IndependentMenuItem = 4,
	}
}

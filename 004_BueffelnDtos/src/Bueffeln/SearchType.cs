namespace Bueffeln
{
	public enum SearchType
{
	/// <summary>
	/// These are explicit values matching the searchable fields.
	/// </summary>
	Nr = 0,
	OrgId = 1,
	Text = 2,
	Typ = 3
}
}

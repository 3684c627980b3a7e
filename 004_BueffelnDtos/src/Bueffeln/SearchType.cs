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
	Typ = 3,
	DirectlyFragenNummer = 4,
	DirectlyFragentyp = 5,
	DirectlySearchFragenNummerOrgId = 6,
	TextInFrage = 7,
	TextInAntworten = 8,
	FrageNr = 9,
	Fragentyp = 10,
}
}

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
	// Names that FrageAccess and SucheHandler use for the same searches; the number shown to
	// the user is the OrgId, or Nr where there is none.
	DirectlyFragenNummer = Nr,
	DirectlySearchFragenNummerOrgId = OrgId,
	FrageNr = OrgId,
	TextInFrage = Text,
	TextInAntworten = Text,
	DirectlyFragentyp = Typ,
	Fragentyp = Typ,
}
}

namespace Bueffeln.Dtos.Enums
{
	public enum TextToSpeechLanguage
	{
		/// <summary>
		/// The values are explicit, 0 for German and 1 for English.
		/// </summary>
		German = 0,
		English = 1,
		// Names that other parts of the app use for the same languages.
		Deutsch = German,
		Englisch = English,
	}
}

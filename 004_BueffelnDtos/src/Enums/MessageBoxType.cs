namespace Bueffeln.Dtos.Enums
{
	/// <summary>
	/// The values are implicit, so new members go at the end.
	/// </summary>
	public enum MessageBoxType
	{
		YesNo,
		OkCancel,
		OkOnly,
		FehlerMelden,
		CancelOnly,
		RateApp,
		FehlerMeldenBestaetigung,
		RetryCancel
	}
}

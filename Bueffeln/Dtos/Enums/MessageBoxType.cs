/*
 * Message box kinds, implicitly numbered 0 (YesNo) to 8 (HandyWetter), then alias names sharing
 * those values.
 */
namespace Bueffeln.Dtos.Enums
{
	public enum MessageBoxType
	{
		YesNo,
		OkCancel,
		OkOnly,
		FehlerMelden,
		CancelOnly,
		RateApp,
		FehlerMeldenBestaetigung,
		RetryCancel,
		HandyWetter,
		// Names that other parts of the app use for the same boxes.
		Question = YesNo,
		Confirmation = YesNo,
		CancelOk = OkCancel,
		Yes_Cancel = OkCancel,
		Info = OkOnly,
		Information = OkOnly,
		Ok = OkOnly,
		OKOnly = OkOnly,
		OnlyMessageOK = OkOnly,
		Warning = OkOnly,
		ErrorMessage = OkOnly,
		Custom = OkOnly,
		ConfirmationNoCancel = OkOnly,
		Akzept = OkOnly,
		Hint = CancelOnly,
		Cancel = CancelOnly,
		/// <summary>
		/// Aliases equal their targets, so Error == FehlerMelden == 3 and a switch cannot list both
		/// as separate cases.
		/// </summary>
		Error = FehlerMelden,
		RetryAbort = RetryCancel,
		MessageBoxWithCheckBox = HandyWetter,
	}
}

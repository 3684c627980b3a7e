/*
 * Holds the Motor and Segeln module flags as bindable properties. Each setter hands the new value
 * and the backing field to RaisePropertyChanged from DtoBase.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Extensions.ZenvaLor.Fahrtbereiche.UI;

public class SettingsModelExtension : DtoBase
{
	private bool isModulMotor;

	private bool isModulSegeln;

	public bool IsModulMotor
	{
		get
		{
			return isModulMotor;
		}
		set
		{
			RaisePropertyChanged(value, ref isModulMotor, "IsModulMotor");
		}
	}

	public bool IsModulSegeln
	{
		get
		{
			return isModulSegeln;
		}
		set
		{
			RaisePropertyChanged(value, ref isModulSegeln, "IsModulSegeln");
		}
	}
}

/*
 * Backs the Kapitelauswahl checkboxes. The constructor reads the two flags of one Thema, and each
 * tapped command flips one flag, then saves both and calls RecalculateTageswerte.
 */
using Bueffeln.Interfaces;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Extensions.ZenvaLor.Fahrtbereiche.UI;

/// <summary>
/// Loads and saves the module flags of the given Thema under the keys ModulMotorFB1/ModulSegelnFB1
/// or ModulMotorFB2/ModulSegelnFB2.
/// </summary>
public class SettingsViewModel
{
	/// <summary>
	/// Static, so saves from every instance, such as the one behind SettingsView and the one behind
	/// ThemaView, run one at a time.
	/// </summary>
	public static object _lock = new object();

	public SettingsModelExtension ModelExtension { get; private set; }

	private readonly string themaId;

	public SettingsViewModel(string themaId)
	{
		InitCommands();
		ISettingsHandler sh = BueffelnHelper.GetService<ISettingsHandler>();
		ModelExtension = new SettingsModelExtension();
		this.themaId = themaId;
		// For an id that is neither FB1 nor FB2, both flags stay false and SettingsChanged writes
		// nothing, though it still recalculates.
		if (themaId == Constants.FB1)
		{
			ModelExtension.IsModulMotor = sh.GetAppPropertyValue<bool>("ModulMotorFB1");
			ModelExtension.IsModulSegeln = sh.GetAppPropertyValue<bool>("ModulSegelnFB1");
		}
		else if (themaId == Constants.FB2)
		{
			ModelExtension.IsModulMotor = sh.GetAppPropertyValue<bool>("ModulMotorFB2");
			ModelExtension.IsModulSegeln = sh.GetAppPropertyValue<bool>("ModulSegelnFB2");
		}
	}

	public ICommand MotorbootscheinTappedCommand { get; set; }

	public ICommand SegelscheinTappedCommand { get; set; }

	private void InitCommands()
	{
		MotorbootscheinTappedCommand = new Command(MotorbootscheinTappedEvent);
		SegelscheinTappedCommand = new Command(SegelscheinTappedEvent);
	}

	private void SegelscheinTappedEvent(object obj)
	{
		ModelExtension.IsModulSegeln = !ModelExtension.IsModulSegeln;
		SettingsChanged();
	}

	private void MotorbootscheinTappedEvent(object obj)
	{
		ModelExtension.IsModulMotor = !ModelExtension.IsModulMotor;
		SettingsChanged();
	}

	private void SettingsChanged()
	{
		// The save runs inside the delegate given to OverlayHelper.LoadAsync. Both flags are
		// written each time, not just the toggled one, and the recalculation follows the writes
		// under the same lock.
		OverlayHelper.LoadAsync(delegate
		{
			lock (_lock)
			{
				ISettingsHandler service = BueffelnHelper.GetService<ISettingsHandler>();
				if (themaId == Constants.FB1)
				{
					service.SetAppPropertyValue("ModulMotorFB1", ModelExtension.IsModulMotor);
					service.SetAppPropertyValue("ModulSegelnFB1", ModelExtension.IsModulSegeln);
				}
				else if (themaId == Constants.FB2)
				{
					service.SetAppPropertyValue("ModulMotorFB2", ModelExtension.IsModulMotor);
					service.SetAppPropertyValue("ModulSegelnFB2", ModelExtension.IsModulSegeln);
				}
				BueffelnHelper.GetService<IScoreHandler>().RecalculateTageswerte();
			}
		});
	}
}

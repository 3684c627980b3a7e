/*
 * Overrides the base chapter filter with a comma-separated list of single-quoted ids for the
 * active Thema. It reads the same module flags that SettingsViewModel saves.
 */
using Bueffeln.Interfaces;

namespace Bueffeln.Extensions.ZenvaLor.Fahrtbereiche.Logic;

public class KapitelFilterHandler : Bueffeln.Logic.KapitelFilterHandler
{
	public override string GetFilter()
	{
		ISettingsHandler service = BueffelnHelper.GetService<ISettingsHandler>();
		string text = "";
		// Each branch starts with one fixed id and appends one more for each set module flag. For
		// example, FB1 with only the Segeln flag set gives two quoted ids joined by a comma.
		if (service.GetSettings().AktivesThemaId == Constants.FB1)
		{
			text = "'b11ed261-55ae-40bc-84f8-1908c2987569'";
			if (service.GetAppPropertyValue<bool>("ModulMotorFB1"))
			{
				text += ",'f67f917d-e3b4-468a-817a-02be5b6f875b'";
			}
			if (service.GetAppPropertyValue<bool>("ModulSegelnFB1"))
			{
				text += ",'5b60757d-e59d-4ffc-ba0b-39cd796f5797'";
			}
		}
		else if (service.GetSettings().AktivesThemaId == Constants.FB2)
		{
			text = "'7d9e19e4-4e08-4e58-b91f-1a8c43ac56fa'";
			if (service.GetAppPropertyValue<bool>("ModulMotorFB2"))
			{
				text += ",'d7bec71d-c6e7-41dc-adac-2be15442e4bd'";
			}
			if (service.GetAppPropertyValue<bool>("ModulSegelnFB2"))
			{
				text += ",'8ca86311-462a-44ca-8a94-5da7e6e43a36'";
			}
		}
		// Any other Thema gets an empty string.
		return text;
	}
}

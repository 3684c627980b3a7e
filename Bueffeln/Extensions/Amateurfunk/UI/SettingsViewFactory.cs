/*
 * Builds the settings view for the current topic: the class A SettingsView for the class A code,
 * the general one otherwise.
 */
using Bueffeln.Interfaces.GUI;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Amateurfunk.UI
{
    public class SettingsViewFactory: IViewFactory
    {
        public ContentView CreateView()
        {

            if (BueffelnHelper.GetService<IThemaAccess>().GetThema().GruppenKz == "AMATEURFUNKKLASSEA")
            {
                return new AmateurfunkA.UI.SettingsView();
            }
            else
            {
                // Class E topics also get this general view.
                return new Bueffeln.Views.SettingsView();
            }
        }
    }
}

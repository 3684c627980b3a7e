/*
 * Builds the PruefungsModusView that fits the current topic's GruppenKz: the class A or class E
 * variant for their two codes, and the general view for any other.
 */
using Bueffeln.Extensions.AmateurfunkA.UI;
using Bueffeln.Extensions.AmateurfunkE.UI;
using Bueffeln.Interfaces.GUI;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Amateurfunk.UI
{
    public class PruefungsModusViewFactory : IViewFactory
    {
        public ContentView CreateView()
        {

            // The topic service is asked again in each test, so a class E topic costs two lookups.
            if (BueffelnHelper.GetService<IThemaAccess>().GetThema().GruppenKz == "AMATEURFUNKKLASSEA")
            {
                return new AmateurfunkA.UI.PruefungsModusView();
            }
            else if (BueffelnHelper.GetService<IThemaAccess>().GetThema().GruppenKz == "AMATEURFUNKKLASSEE")
            {
                return new AmateurfunkE.UI.PruefungsModusView();
            }
            else
            {
                // Any other code, null included, lands here.
                return new Bueffeln.Views.PruefungsModusView();
            }
            
        }
    }
}

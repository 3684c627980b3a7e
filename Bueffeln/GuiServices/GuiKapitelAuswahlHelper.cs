/*
 * Both methods ignore the given theme: HasKapitelauswahl always returns false and
 * LoadKapitelauswahl returns a new empty Grid.
 */
using Bueffeln.Dtos.Database;
using Xamarin.Forms;

namespace Bueffeln.GuiServices
{
    public class GuiKapitelAuswahlHelper : IGuiKapitelAuswahlHelper
    {
        public bool HasKapitelauswahl(Thema thema)
        {
            return false;
        }

        public Grid LoadKapitelauswahl(Thema thema)
        {
            return new Grid();
        }
    }
}

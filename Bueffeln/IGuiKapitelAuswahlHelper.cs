/*
 * Declares whether a Thema has a Kapitel choice, and building that choice as a Grid.
 */
using Bueffeln.Dtos.Database;
using Xamarin.Forms;

namespace Bueffeln
{
    public interface IGuiKapitelAuswahlHelper
    {
        bool HasKapitelauswahl(Thema thema);
        Grid LoadKapitelauswahl(Thema thema);
    }
}

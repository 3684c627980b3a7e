/*
 * Declares back-button handling and a string naming the Pruefung-end view.
 */
namespace Bueffeln
{
    public interface IGuiBackButtonHelper
    {
        string GetPruefungBeendenView();
        void OnBackButtonPressed();
    }
}

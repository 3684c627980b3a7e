/*
 * Declares one call for the search view opened from the menu.
 */
namespace Bueffeln
{
    public interface IGuiLogicHelper
    {
        void MenuSucheViewCall();
    }
}

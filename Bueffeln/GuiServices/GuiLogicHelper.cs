/*
 * Opens the search view from the menu after clearing the static last search model, so the view is
 * raised without the previous search stored.
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Menu;
using Bueffeln.ViewModel;

namespace Bueffeln.GuiServices
{
    public class GuiLogicHelper : IGuiLogicHelper
    {
        public void MenuSucheViewCall()
        {
            SucheViewModel.LastSucheModel = null;
            MenuHelper.ThrowMenuItemCalledEvent("SucheView");
        }
    }
}

/*
 * Declares a void UpdateViewStatus call and two getters for the menu header data and the menu item
 * list.
 */
using System.Collections.Generic;

namespace Bueffeln
{
    public interface IGuiMenuHelper
    {
        void UpdateViewStatus();
        Dtos.Gui.MenuHeaderItems GetMenuHeaderData();
        List<Dtos.Gui.MenuItem> GetMenuListData();
    }
}

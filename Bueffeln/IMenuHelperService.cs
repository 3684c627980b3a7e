/*
 * Declares returning all menu items as an ObservableCollection of MenuItemModel.
 */
using Bueffeln.Dtos.Menu;
using System.Collections.ObjectModel;

namespace Bueffeln
{
    public interface IMenuHelperService
    {
        ObservableCollection<MenuItemModel> GetAllMenuItems();
    }
}

/*
 * Declares two delegate types: one receives a view key string and one takes nothing.
 */
namespace Bueffeln.Menu
{
    public delegate void ItemClick(string ViewKey);
    public delegate void MenuOpeningAction();

}

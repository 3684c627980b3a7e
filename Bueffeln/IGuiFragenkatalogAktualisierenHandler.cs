/*
 * Declares one call that checks for a Fragenkatalog update.
 */
namespace Bueffeln
{
    public interface IGuiFragenkatalogAktualisierenHandler
    {
        void CheckFragenkatalogUpdate();
    }
}

/*
 * Declares closing the application and loading OldAppWebSyncData.
 */
using Bueffeln.Dtos.Logic;


namespace Bueffeln
{
    public interface IApplicationHandler
    {
        void CloseApplication();
        OldAppWebSyncData LoadOldAppWebSyncData();
    }
}

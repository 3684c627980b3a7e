/*
 * Queries, hides and shows the device status bar.
 */
namespace Bueffeln
{
    public interface IStatusBarHandler
    {
        bool IsStatusBarVisible();

        void HideStatusBar();
        void ShowStatusBar();
    }
}

// Stands in for the phone's status bar (no class in Bueffeln.Droid): whether it is shown is kept here.
namespace Bueffeln.Platform
{
    public class StatusBarHandler : IStatusBarHandler
    {
        bool visible = true;

        public bool IsStatusBarVisible()
        {
            return visible;
        }

        public void HideStatusBar()
        {
            visible = false;
        }

        public void ShowStatusBar()
        {
            visible = true;
        }
    }
}

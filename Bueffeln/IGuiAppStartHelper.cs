/*
 * Declares showing the login view with LogoutInfo, or the start view.
 */
using Bueffeln.Dtos.Enums;

namespace Bueffeln
{
    public interface IGuiAppStartHelper
    {
        void SetLoginView(LogoutInfo logoutInfo);
        void SetStartView();
    }
}

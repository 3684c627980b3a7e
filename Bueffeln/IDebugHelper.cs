/*
 * Declares running a developer command given as a string, returning a bool.
 */
namespace Bueffeln
{
    public interface IDebugHelper
    {
        bool RunDevCommand(string command);
    }
}

/*
 * Declares one method that returns a version string from configuration.
 */
namespace Bueffeln
{
    public interface IAppVersionHandler
    {
        string GetVersionFromConfig();
    }
}

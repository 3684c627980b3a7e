/*
 * Declares one call that checks whether the license is valid.
 */
namespace Bueffeln
{
    public interface ILicenseHandler
    {
        void CheckLicenseValid();
    }
}

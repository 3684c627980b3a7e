/*
 * Runs two separate parameterless update passes, one for the database and one for data.
 */
namespace Bueffeln
{
    public interface IUpdateHandler
    {
        void RunDbUpdates();
        void RunDataUpdates();
    }
}

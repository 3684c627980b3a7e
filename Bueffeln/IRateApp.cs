/*
 * One parameterless call; it returns void, so callers cannot await it.
 */
namespace Bueffeln
{
    public interface IRateApp
    {
        void ShowRateAppDialogeAsync();
    }
}

// Stands in for Bueffeln.Droid's RateApp, which opens the app's page in the phone's store: the request is recorded.
namespace Bueffeln.Platform
{
    public class RateApp : IRateApp
    {
        public void ShowRateAppDialogeAsync()
        {
            PlatformInit.Record("rate app: store page opened");
        }
    }
}

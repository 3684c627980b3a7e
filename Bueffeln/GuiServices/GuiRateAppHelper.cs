/*
 * Shows a rate-the-app message box, optionally after a delay, unless the user has already declined
 * or rated. The answer is kept in the application's persistent properties under the "RateApp" key.
 * "No" suppresses later prompts, while "RemindLater" lets the box appear again.
 */
using System;
using System.Threading.Tasks;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Enums;
using Xamarin.Forms;

namespace Bueffeln.GuiServices
{
    public class GuiRateAppHelper : IGuiRateAppHelper
    {
        public void RateApp(int delayInSeconds = 0)
        {
            if (delayInSeconds > 0)
            {
                // With a positive delay, Show runs on a background task after waiting; zero or
                // negative values show it at once on the calling thread.
                Task.Run(async () =>
                {
                    await Task.Delay(TimeSpan.FromSeconds(delayInSeconds));
                    Show();
                });
            }
            else
            {
                Show();
            }
        }

        public void Show()
        {
            // Example: a missing key or a stored "RemindLater" shows the box; only "No" stops it.
            if (!Application.Current.Properties.ContainsKey("RateApp") || Application.Current.Properties["RateApp"].ToString() != "No")
            {
                Action noActionToPerform = () =>
                {
                    Application.Current.Properties["RateApp"] = "No";
                    Application.Current.SavePropertiesAsync();
                };
                Action actionYesToPerform = () =>
                {
                    // The rate dialog call is not awaited, and "No" is stored straight after
                    // starting it, so rating also ends future prompts.
                    BueffelnHelper.GetService<IRateApp>().ShowRateAppDialogeAsync();
                    Application.Current.Properties["RateApp"] = "No";
                    Application.Current.SavePropertiesAsync();
                };
                Action actionLaterToPerform = () =>
                {
                    Application.Current.Properties["RateApp"] = "RemindLater";
                    Application.Current.SavePropertiesAsync();
                };

                OverlayHelper.ShowMessagebox(MessageBoxType.RateApp, BueffelnHelper.Translate("RA_Title"), BueffelnHelper.Translate("RA_Message"), actionYesToPerform, noActionToPerform, actionLaterToPerform);
            }
        }
    }
}

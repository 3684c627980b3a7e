/*
 * Returns the exam duration for the Giftschein topic from the two learning-mode settings, and the
 * base duration for any other topic.
 */
namespace Bueffeln.Extensions.Giftschein.Logic
{
    public class PruefungsModusHandler : Bueffeln.Logic.PruefungsModusHandler
    {
        public override int GetPruefungsdauer()
        {
            if (BueffelnHelper.GetService<IThemaAccess>().GetThema().GruppenKz == Constants.GIFTSCHEIN)
            {
                var einschraenkteIsActive = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<bool>("EingeschraenkteSachkundeLernen", false);
                var vollstaendigeIsActive = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<bool>("VollstaendigeSachkundeLernen", true);
                // Restricted is checked first, so it wins when both flags are set. With no stored
                // settings the defaults are false and true, which returns 80. Both false returns
                // 0.
                if (einschraenkteIsActive == true)
                    return 60;
                else if (vollstaendigeIsActive == true)
                    return 80;
                else
                    return 0;
            }
            return base.GetPruefungsdauer();
        }
    }
}

/*
 * Supplies the chapter filter for the Giftschein topic and defers to the base filter for every
 * other topic.
 */
namespace Bueffeln.Extensions.Giftschein.Logic
{
    public class KapitelFilterHandler : Bueffeln.Logic.KapitelFilterHandler
    {
        public override string GetFilter()
        {
            if (BueffelnHelper.GetService<IThemaAccess>().GetThema().GruppenKz == Constants.GIFTSCHEIN)
            {
                var settingsHandler = BueffelnHelper.GetService<ISettingsHandler>();
                var isEinschraenkteFragenKataloge = settingsHandler.GetAppPropertyValue<bool>("EingeschraenkteSachkundeLernen", false);
                string filter = "";
                // The filter is a comma-separated list of quoted ids. The restricted setting
                // (default false) keeps the first two ids, and otherwise a third id is appended.
                if (isEinschraenkteFragenKataloge)
                    filter = "'95b33992-a060-4e3d-a38e-60987f985e50', '343a4e0f-4028-4ec5-822e-3cc3c1a96817'";
                else
                    filter = "'95b33992-a060-4e3d-a38e-60987f985e50', '343a4e0f-4028-4ec5-822e-3cc3c1a96817', 'f6ae16e9-d09e-4273-9c3a-dc59d282a58b'";
                return filter;
            }
            return base.GetFilter();
        }
    }
}

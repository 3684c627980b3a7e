/*
 * Returns the chapter filter used by the base handler: a single quoted id when the
 * ErweiterungLernen setting is true, otherwise an empty string.
 */
namespace Bueffeln.Extensions.AmateurfunkA.Logic
{
    public class KapitelFilterHandler : Bueffeln.Logic.KapitelFilterHandler
    {
        public override string GetFilter()
        {
            bool lernErweiterung = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("ErweiterungLernen", false);

            string filter = "";
            if (lernErweiterung)
            {
                filter = "'ba1f1983-144b-428d-b382-19b50b939a85'"; /// Erweiterung
            }

            return filter;
        }
    }
}

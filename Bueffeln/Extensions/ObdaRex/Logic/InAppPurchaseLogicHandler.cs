/*
 * Builds in-app purchase product ids by prefixing a theme's or chapter's InAppId with the
 * InAppPrefix from the override configuration of the theme's Gebiet, and widens inclusion for one
 * group code.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;
using Bueffeln.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xamarin.Forms;

namespace Bueffeln.Extensions.ObdaRex.Logic
{
    public class InAppPurchaseLogicHandler : Bueffeln.Logic.InAppPurchaseLogicHandler
    {
        public override string[] GetAllInAppIds()
        {
            List<string> listIDs = new List<string>();

            List<Tuple<string, string>> kapitelIAPIds = BueffelnHelper.GetService<IKapitelAccess>().GetAllInAppIds();

            foreach (Thema thema in BueffelnHelper.GetService<IThemaAccess>().GetThemenList())
            {
                // Without an InAppPrefix entry the prefix is empty, so an InAppId x becomes ".x";
                // with prefix p it becomes "p.x".
                XElement node = ExtensionResources.GetOverrideXmlNodes("BueffelnConfig", thema)
                    .FirstOrDefault(x => x.Name == "InAppPrefix");
                var iapPrefix = node != null ? node.Value : string.Empty;

                if(!string.IsNullOrEmpty(thema.InAppId))
                    listIDs.Add(iapPrefix + "." + thema.InAppId);

                // Only chapter ids whose first tuple item equals this theme's obj_id are added, so
                // chapters of unlisted themes are left out; duplicate ids are kept.
                foreach (var kapitelTuple in kapitelIAPIds.Where(a => a.Item1 == thema.obj_id))
                {
                    listIDs.Add(iapPrefix + "." + kapitelTuple.Item2);
                }
            }

            return listIDs.ToArray();
        }

        public override string CreateIAPKey(Thema thema)
        {
            // Unlike GetAllInAppIds, a missing InAppId or a missing InAppPrefix entry gives an
            // empty string instead of a key.
            if (!string.IsNullOrEmpty(thema.InAppId))
            {
                XElement node = ExtensionResources.GetOverrideXmlNodes("BueffelnConfig", thema)
                    .FirstOrDefault(x => x.Name == "InAppPrefix");

                if(node != null)
                {
                    return node.Value + "." + thema.InAppId;
                }
            }
            return "";
        }

        public override bool IsInclude(Thema thema, string gruppenKz)
        {
            //Einbürgerung - Stimmt wenn GK vom Thema EINBUERGERUNGBRD ist und gruppenKz von dem zu prüfender Eintrag mit EINBUERGERUNG anfängt
            bool knecht = thema.GruppenKz == "EINBUERGERUNGBRD" && gruppenKz.StartsWith("EINBUERGERUNG");

            return base.IsInclude(thema, gruppenKz) || knecht;
        }

    }
}

/*
 * Lets entries in the extension's Override.xml, chosen by the Gebiet of ConfigurationThema, take
 * precedence over the base configuration for plugin views and config nodes. It falls back to the
 * base when none match, and it adds the override's Services entries to service registration.
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Database;
using Bueffeln.Extensions.ObdaRex.DbAccess;
using Bueffeln.Extensions.ObdaRex.UI.ViewModel;
using Bueffeln.Extensions.ObdaRex.UI.Views;
using Bueffeln.Logic;
using Bueffeln.Menu;
using Bueffeln.ViewModel;
using System;
using System.Linq;
using System.Xml.Linq;
using Xamarin.Forms;

namespace Bueffeln.Extensions.ObdaRex.Logic
{
    public class ConfigurationHandler : Bueffeln.Logic.ConfigurationHandler
    {
        public override string GetPluginViewAttribute(string key, string gruppenKz)
        {
            // Matches on the Key attribute among the PluginViews entries; gruppenKz plays no part
            // here and is only passed on to the base.
            XElement pluginViewElement = ExtensionResources.GetOverrideXmlNodes("PluginViews", this.ConfigurationThema)
                .FirstOrDefault(a => a.Attribute("Key").Value == key);

            if (pluginViewElement != null)
            {
                return pluginViewElement.Attribute("View").Value;
            }

            return base.GetPluginViewAttribute(key, gruppenKz);
        }

        public override string GetConfigNodeValue(string nodeName, bool forceFromBaseConfig = true, Thema thema = null)
        {
            // The default forceFromBaseConfig true skips the override entirely; the override
            // lookup uses ConfigurationThema, and thema only reaches the base call.
            if (!forceFromBaseConfig)
            {
                var customNode = ExtensionResources.GetOverrideXmlNodes("BueffelnConfig", this.ConfigurationThema)
                    .FirstOrDefault(node => node.Name == nodeName);

                if (customNode != null)
                {
                    return customNode.Value;
                }
            }

            return base.GetConfigNodeValue(nodeName, forceFromBaseConfig, thema);
        }

        /// <summary>
        /// Returns true only when a current theme id is set and that theme's Gebiet_id equals the
        /// fixed id below; any exception during the lookup yields false.
        /// </summary>
        private bool CheckIfJagdschein()
        {
            try
            {
                if (ThemaViewConnector.ThemaId != null &&
                    BueffelnHelper.GetService<IThemaAccess>().GetThema(ThemaViewConnector.ThemaId).Gebiet_id == "9f21c347-9d0c-476d-accc-172113fa8f40")
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        public override void EnsureExtensionServicesAvailable()
        {
            // Base registrations run first, then the override Services nodes; clearing the cache
            // afterwards makes the next SubService call create its instances again.
            Bueffeln.Logic.RegisterServices.Register(null);
            Bueffeln.Logic.RegisterServices.Register(ExtensionResources.GetOverrideXmlNodes("Services", this.ConfigurationThema));
            ExtensionResources.CacheSubServices.Clear();
        }

    }

}

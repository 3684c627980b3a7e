/*
 * Returns the extension's own Language.xml when ContainsKey finds the key in it. Otherwise it
 * defers to an ILanguageHandler sub-service that derives from the base LanguageHandler, and
 * failing that to the base handler.
 */
using Bueffeln.Logic;
using System.Reflection;
using System.Xml.Linq;

namespace Bueffeln.Extensions.ObdaRex.Logic
{
    public class LanguageHandler : Bueffeln.Logic.LanguageHandler
    {
        private XDocument translationXml;
        public override XDocument GetTranslationXml(string key)
        {
            // Loaded once per handler instance from this assembly's embedded resources and reused
            // afterwards.
            if (this.translationXml == null)
            {
                Assembly assembly = this.GetType().GetTypeInfo().Assembly;
                string resourceID = "Bueffeln.Extensions.ObdaRex.Config.Language.xml";
                this.translationXml = XDocument.Load(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadResourceStream(assembly, resourceID));
            }

            if (this.ContainsKey(this.translationXml, key))
                return this.translationXml;

            if (ExtensionResources.SubService<ILanguageHandler>() is Bueffeln.Logic.LanguageHandler subLH)
                return subLH.GetTranslationXml(key);

            return base.GetTranslationXml(key);
        }
    }
}

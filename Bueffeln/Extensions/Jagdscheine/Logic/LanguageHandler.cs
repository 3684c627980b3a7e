/*
 * Looks up translations first in the extension's embedded Language.xml and falls back to the base
 * handler's document when the key is not found there.
 */
using Bueffeln.Interfaces;
using System.Reflection;
using System.Xml.Linq;

namespace Bueffeln.Extensions.Jagdscheine.Logic
{
    public class LanguageHandler : Bueffeln.Logic.LanguageHandler
    {
        private XDocument translationXml;

        public override XDocument GetTranslationXml(string key)
        {
            // The XML is loaded on the first call and cached in the field, so later calls on the
            // same handler reuse it.
            if (this.translationXml == null)
            {
                var assembly = this.GetType().GetTypeInfo().Assembly;
                var resourcePath = "Bueffeln.Extensions.Jagdscheine.Config.Language.xml";

                this.translationXml = XDocument.Load(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadResourceStream(assembly, resourcePath));
            }

            if (this.ContainsKey(this.translationXml, key))
                return this.translationXml;

            return base.GetTranslationXml(key);
        }
    }
}

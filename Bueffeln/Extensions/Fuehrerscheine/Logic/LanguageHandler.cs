using System.Reflection;
using System.Xml.Linq;

using Bueffeln.Logic;

namespace Bueffeln.Extensions.Fuehrerscheine.Logic {
    public class LanguageHandler : Bueffeln.Logic.LanguageHandler {

        /// <summary>
        /// Loaded once on first use and cached for the lifetime of this handler.
        /// </summary>
        private XDocument translationXml = null;
        public override XDocument GetTranslationXml(string key) {

            //Prüfe erst in 'Bueffeln.Extensions.Fuehrerscheine'
            if (this.translationXml == null) {
                var assembly = GetType().GetTypeInfo().Assembly;
                //Hinweis auf Resource-Name im Format "Assemblyname.Ordnertiefen.Dateiname"
                string resourceName = "Bueffeln.Extensions.Fuehrerscheine.Config.Language.xml";
                // The resource name must match the embedded file's path exactly, or loading fails.
                this.translationXml = XDocument.Load(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadResourceStream(assembly, resourceName));
            }

            //Wenn in 'Bueffeln.Extensions.Fuehrerscheine' enthalten, dann aus dieser XML lesen
            if (base.ContainsKey(this.translationXml, key)) {
                return this.translationXml;
            }

            //Ansonsten Fallback auf Aufrufer-Assembly
            return base.GetTranslationXml(key);
        }
    }
}

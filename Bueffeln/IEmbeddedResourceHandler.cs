/*
 * Declares loading of packaged resources as raw streams, parsed XML documents, image sources or
 * text. Only LoadResourceStream is given an assembly; the others take a file name, or nothing for
 * fixed files such as fonts, configuration, services and scripts.
 */
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Xamarin.Forms;

namespace Bueffeln
{
    public interface IEmbeddedResourceHandler
    {
        /// <summary>
        /// The caller chooses which assembly is searched.
        /// </summary>
        Stream LoadResourceStream(Assembly assembly, string resourceName);

        /// <summary>
        /// The *FromConfig methods load from the resources of the configured app.
        /// </summary>
        Stream LoadResourceStreamFromConfig(string resourceName);

        Stream LoadImageFromConfig(string fileName);

        Stream LoadSoundFromConfig(string fileName);

        ImageSource LoadImageSourceFromConfig(string fileName);

        Stream LoadStreamFromConfig(string fileName);

        XDocument LoadPluginViewsFromConfig();

        XDocument LoadServicesFromConfig();

        XDocument LoadBueffelnConfigFromConfig();

        XDocument LoadLanguageFromConfig();

        XDocument LoadBedienungshilfeFromConfig();

        Stream LoadFontFileFromConfig();

        Stream LoadFontBoldFileFromConfig();

        Stream LoadFont2FileFromConfig();

        string LoadFrageStyleFromConfig();
        string LoadIndexHtmlFromConfig();
        string LoadJavascriptPackagesFromConfig();
        string LoadCustomJsFromConfig();
    }
}

/*
 * Loads images embedded in this extension's own assembly, as a raw stream or as a Xamarin.Forms
 * ImageSource, after prefixing the file name with the UI.Images resource namespace.
 */
using System.IO;
using System.Reflection;
using Xamarin.Forms;
using Bueffeln.Interfaces;
using static System.Reflection.IntrospectionExtensions;
using System.Xml.Linq;

namespace Bueffeln.Extensions.Jagdscheine.Logic
{
    public class ExtensionResources
    {
        public static Stream LoadStream(string fileName)
        {
            var name = "Bueffeln.Extensions.Jagdscheine.UI.Images." + fileName;
            // GetManifestResourceStream yields null when no resource has exactly this name, so
            // fileName must match the embedded file, including its extension.
            return typeof(ExtensionResources).GetTypeInfo().Assembly.GetManifestResourceStream(name);
        }

        public static ImageSource LoadImageSource(string fileName)
        {
            string platformIdent = "Bueffeln.Extensions.Jagdscheine.UI.Images." + fileName;
            Assembly assembly = typeof(ExtensionResources).GetTypeInfo().Assembly;
            return ImageSource.FromResource(platformIdent, assembly);
        }
    }
}

/*
 * Loads embedded images from the extension's own assembly, reads Override.xml entries for a
 * theme's Gebiet, and creates and caches sub-services named in that file. The override file is
 * parsed once and every later call reads the cached document.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Logic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xamarin.Forms;

namespace Bueffeln.Extensions.ObdaRex.Logic
{
    public class ExtensionResources
    {
        /// <summary>
        /// Holds the instances created by SubService;
        /// ConfigurationHandler.EnsureExtensionServicesAvailable clears it.
        /// </summary>
        public static List<object> CacheSubServices = new List<object>();

        #region Quelle im Plugin

        static Assembly _configAssembly;
        /// <summary>
        /// The assembly that contains ExtensionResources, resolved on first use.
        /// </summary>
        private static Assembly ConfigAssembly
        {
            get
            {
                if (_configAssembly == null)
                {
                    _configAssembly = typeof(ExtensionResources).GetTypeInfo().Assembly;
                }
                return _configAssembly;
            }
        }

        public static Stream LoadStream(string fileName)
        {
            string resourceID = "Bueffeln.Extensions.ObdaRex.UI.Images." + fileName;
            // Returns null when no resource has that name.
            return ConfigAssembly.GetManifestResourceStream(resourceID);
        }

        public static ImageSource LoadImageSource(string fileName)
        {
            return ImageSource.FromResource("Bueffeln.Extensions.ObdaRex.UI.Images." + fileName, ConfigAssembly);
        }

        #endregion

        #region overridden configuration

        static XDocument docOverride = null;

        /// <summary>
        /// Compares GebietId with the theme's Gebiet_id case-insensitively and uses only the first
        /// matching Themen element; a null thema matches no element whose GebietId is present.
        /// Returns the child elements of every element named type beneath it, or an empty list.
        /// </summary>
        public static List<XElement> GetOverrideXmlNodes(string type, Thema thema)
        {

            string gebiet_id = thema?.Gebiet_id;

            if (docOverride == null)
            {
                docOverride = XDocument.Load(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadResourceStream(ExtensionResources.ConfigAssembly, "Bueffeln.Extensions.ObdaRex.Config.Override.xml"));
            }

            XElement nodes = docOverride.Descendants("Themen").FirstOrDefault(a => a.Attribute("GebietId").Value?.ToLower() == gebiet_id?.ToLower());
            if (nodes == null)
                return new List<XElement>();
            return nodes.Descendants(type).Nodes().OfType<XElement>().ToList();
        }

        #endregion

        /// <summary>
        /// Returns the first cached instance of T if there is one. Otherwise every SubServices
        /// entry whose Class resolves through Type.GetType to a type whose interfaces include T is
        /// instantiated and cached, and the last one created is returned; with no match, null comes
        /// back and nothing is cached, so the next call reads the file again.
        /// </summary>
        public static T SubService<T>() where T : class
        {
            T subService = ExtensionResources.CacheSubServices.FirstOrDefault(a => a is T) as T;
            if (subService == null)
            {
                // Requires the registered IConfigurationHandler to be this extension's
                // ConfigurationHandler, otherwise the cast throws.
                Thema configThema = ((ConfigurationHandler)BueffelnHelper.GetService<IConfigurationHandler>()).ConfigurationThema;
                foreach (XElement node in GetOverrideXmlNodes("SubServices", configThema))
                {
                    Type type = Type.GetType(node.Attribute("Class").Value);
                    if (type != null)
                    {
                        var interfaceAvailable = type.GetTypeInfo().ImplementedInterfaces.Any(a => a == typeof(T));
                        if (interfaceAvailable)
                        {
                            subService = Activator.CreateInstance(type) as T;
                            ExtensionResources.CacheSubServices.Add(subService);
                        }
                    }
                }
            }
            return subService;
        }

    }
}

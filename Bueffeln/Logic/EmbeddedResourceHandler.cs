/*
 * Reads resources embedded in the assembly that defines Config.Config, building each manifest name
 * from the "Bueffeln.Config." prefix plus a folder and a file name. Binary assets come back as
 * streams, the XML configuration files as parsed XDocuments, and the CSS, HTML and JavaScript
 * files as UTF-8 strings. Image and sound lookups that miss return an empty stream instead of null
 * and report the miss through ExceptionHandler, using IReportedExceptionAccess so each missing
 * file is reported only once. For devices that cannot play embedded HTML video, the CSS and HTML
 * loaders also rewrite their text: they strip transition declarations and replace two calc()
 * widths with fixed percentages.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Bueffeln.Config;
using Bueffeln.Shared;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    public class EmbeddedResourceHandler : IEmbeddedResourceHandler
    {
        /// <summary>
        /// Set once in the constructor; every FromConfig loader reads from this assembly, while
        /// LoadResourceStream accepts any assembly.
        /// </summary>
        readonly Assembly configAssembly;

        public EmbeddedResourceHandler()
        {
            configAssembly = typeof(Config.Config).GetTypeInfo().Assembly;
        }

        /// <summary>
        /// Returns null when the assembly has no resource with that exact manifest name, which is
        /// case-sensitive and uses dots in place of folder separators.
        /// </summary>
        public Stream LoadResourceStream(Assembly assembly, string resourceName)
        {
            return assembly.GetManifestResourceStream(resourceName);
        }

        public Stream LoadResourceStreamFromConfig(string resourceName)
        {
            return configAssembly.GetManifestResourceStream(resourceName);
        }

        /// <summary>
        /// For fileName "logo.png" the lookup name is "Bueffeln.Config.Images.logo.png". A missing
        /// image never yields null here; callers get an empty stream made from a zero-length byte
        /// array.
        /// </summary>
        public Stream LoadImageFromConfig(string fileName)
        {
            string resourceName = "Bueffeln.Config.Images." + fileName;
            var stream = LoadResourceStream(configAssembly, resourceName);

            if (stream == null)
            {
                // The key is prefixed by kind, so an image and a sound with the same file name are
                // tracked separately. Once SetReported has run, later misses for the same file are
                // not reported again.
                var unique = "PicNotFound_" + fileName;
                if (!BueffelnDependencyService.Get<IReportedExceptionAccess>().IsReported(unique))
                {
                    BueffelnDependencyService.Get<IReportedExceptionAccess>().SetReported(unique);
                    ExceptionHandler.ReportBackgroundException(new Exception(this.GetType().Name + " - das Bild '" + fileName + "'konnte nicht gefunden werden!"));
                }
                
                return new byte[0].ToStream();
            }

            return stream;
        }

        public Stream LoadSoundFromConfig(string fileName)
        {
            // Uses the same lookup, the same once-only reporting and the same empty-stream
            // fallback as LoadImageFromConfig, but reads from the Sounds folder and uses its own
            // key prefix.
            string resourceName = "Bueffeln.Config.Sounds." + fileName;
            var stream = LoadResourceStream(configAssembly, resourceName);

            if (stream == null)
            {
                var unique = "SoundNotFound_" + fileName;
                if (!BueffelnDependencyService.Get<IReportedExceptionAccess>().IsReported(unique))
                {
                    BueffelnDependencyService.Get<IReportedExceptionAccess>().SetReported(unique);
                    ExceptionHandler.ReportBackgroundException(new Exception(this.GetType().Name + " - der Sound '" + fileName + "'konnte nicht gefunden werden!"));
                }
                
                return new byte[0].ToStream();
            }

            return stream;
        }

        /// <summary>
        /// Only builds the ImageSource from the resource name and configAssembly. Xamarin.Forms
        /// opens the stream later, so no missing-file reporting happens here.
        /// </summary>
        public ImageSource LoadImageSourceFromConfig(string fileName)
        {
            return ImageSource.FromResource("Bueffeln.Config.Images." + fileName, configAssembly);
        }

        /// <summary>
        /// Reads from the same Images folder as LoadImageFromConfig but returns the raw result, so
        /// a missing file gives null and nothing is reported.
        /// </summary>
        public Stream LoadStreamFromConfig(string fileName)
        {
            string resourceName = "Bueffeln.Config.Images." + fileName;
            return LoadResourceStream(configAssembly, resourceName);
        }

        public XDocument LoadLanguageFromConfig()
        {
            string resourceName = "Bueffeln.Config.Language.xml";

            var stream = LoadResourceStream(configAssembly, resourceName);

            return XDocument.Load(stream);
        }

        public XDocument LoadBedienungshilfeFromConfig()
        {
            return XDocument.Load(LoadResourceStream(configAssembly, "Bueffeln.Config.Bedienungshilfe.xml"));
        }

        public XDocument LoadBueffelnConfigFromConfig()
        {
            string resourceName = "Bueffeln.Config.BueffelnConfig.xml";

            var stream = LoadResourceStream(configAssembly, resourceName);

            return XDocument.Load(stream);
        }

        public XDocument LoadPluginViewsFromConfig()
        {
            string resourceName = "Bueffeln.Config.PluginViews.xml";

            var stream = LoadResourceStream(configAssembly, resourceName);

            return XDocument.Load(stream);
        }

        public XDocument LoadServicesFromConfig()
        {
            string resourceName = "Bueffeln.Config.Services.xml";

            var stream = LoadResourceStream(configAssembly, resourceName);

            return XDocument.Load(stream);
        }

        /// <summary>
        /// The three font loaders return raw streams; FontHandler reads them fully and turns them
        /// into base64 data URLs.
        /// </summary>
        public Stream LoadFontFileFromConfig()
        {
            return LoadResourceStream(configAssembly, "Bueffeln.Config.HtmlFont.BueffelnFont.ttf");
        }

        public Stream LoadFontBoldFileFromConfig()
        {
            return LoadResourceStream(configAssembly, "Bueffeln.Config.HtmlFont.BueffelnFont-Bold.ttf");
        }

        public Stream LoadFont2FileFromConfig()
        {
            return LoadResourceStream(configAssembly, "Bueffeln.Config.HtmlFont.BueffelnFont2.ttf");
        }

        /// <summary>
        /// Reads the whole stylesheet as UTF-8. The rewrite below runs only when the device cannot
        /// play embedded HTML video.
        /// </summary>
        public string LoadFrageStyleFromConfig()
        {
            string content;
            string resourceName = "Bueffeln.Config.FrageStyle.css";

            using (var stream = LoadResourceStream(configAssembly, resourceName))
            using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
            {
                content = reader.ReadToEnd();

                if (!DeviceInformationHandler.DeviceInformation.CanPlayEmbeddedHtmlVideo)
                {
                    try
                    {
                        // Cuts from the first "-webkit-transition" up to and including the next
                        // semicolon, and Replace then deletes every copy of that exact
                        // declaration. For example, "a{-webkit-transition: all 1s; color:red}"
                        // becomes "a{ color:red}".
                        if (content.Contains("-webkit-transition"))
                        {
                            var index = content.IndexOf("-webkit-transition");
                            // If no semicolon follows, IndexOf returns -1 and Substring or Replace
                            // throws, which the catch below handles.
                            var toRemove = content.Substring(index, content.IndexOf(";", index) - index + 1);
                            content = content.Replace(toRemove, "");
                        }
                        // Runs after the prefixed removal, so it finds the first remaining
                        // "transition". That may be an unprefixed declaration or another prefixed
                        // one with different text.
                        if (content.Contains("transition"))
                        {
                            var index = content.IndexOf("transition");
                            var toRemove = content.Substring(index, content.IndexOf(";", index) - index + 1);
                            content = content.Replace(toRemove, "");
                        }

                        // Matches only when the width and its trailing comment are exactly this
                        // text. A calc() width written any other way in the resource stays
                        // unchanged.
                        content = content.Replace("width:calc(100% - 24px); /*bei Änderung dieser Zeile im CSS auch im im EmbeddedResourceHander LoadFrageStyleFromConfig() für alte Android-Geräte ändern! */", "width:95%;");
                        content = content.Replace("width:calc(50% - 12px); /*bei Änderung dieser Zeile im CSS auch im im EmbeddedResourceHander LoadFrageStyleFromConfig() für alte Android-Geräte ändern! */", "width:47.5%;");
                    }
                    catch (Exception e)
                    {
                        // On any failure, the content keeps the removals already made. The error
                        // is reported without stopping the load.
                        ExceptionHandler.ReportBackgroundException(e, "Transistion konnte nicht entfernt werden!");
                    }
                }
            }

            return content;
        }

        /// <summary>
        /// Applies the same transition and width rewrite as LoadFrageStyleFromConfig, here to the
        /// HTML page.
        /// </summary>
        public string LoadIndexHtmlFromConfig()
        {
            string content;
            string resourceName = "Bueffeln.Config.index.html";

            using (var stream = LoadResourceStream(configAssembly, resourceName))
            using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
            {
                content = reader.ReadToEnd();

                if (!DeviceInformationHandler.DeviceInformation.CanPlayEmbeddedHtmlVideo)
                {
                    try
                    {
                        if (content.Contains("-webkit-transition"))
                        {
                            var index = content.IndexOf("-webkit-transition");
                            var toRemove = content.Substring(index, content.IndexOf(";", index) - index + 1);
                            content = content.Replace(toRemove, "");
                        }
                        if (content.Contains("transition"))
                        {
                            var index = content.IndexOf("transition");
                            var toRemove = content.Substring(index, content.IndexOf(";", index) - index + 1);
                            content = content.Replace(toRemove, "");
                        }

                        content = content.Replace("width:calc(100% - 24px); /*bei Änderung dieser Zeile im CSS auch im im EmbeddedResourceHander LoadFrageStyleFromConfig() für alte Android-Geräte ändern! */", "width:95%;");
                        content = content.Replace("width:calc(50% - 12px); /*bei Änderung dieser Zeile im CSS auch im im EmbeddedResourceHander LoadFrageStyleFromConfig() für alte Android-Geräte ändern! */", "width:47.5%;");
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.ReportBackgroundException(e, "Transistion konnte nicht entfernt werden!");
                    }
                }
            }

            return content;
        }

        /// <summary>
        /// Reads the script as UTF-8 with no device-dependent rewriting.
        /// </summary>
        public string LoadJavascriptPackagesFromConfig()
        {
            string content;
            string resourceName = "Bueffeln.Config.JavascriptPackages.js";

            using (var stream = LoadResourceStream(configAssembly, resourceName))
            using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
            {
                content = reader.ReadToEnd();
            }

            return content;
        }

        /// <summary>
        /// Virtual, so a subclass can supply different script text; the base version returns
        /// CustomJs.js unchanged.
        /// </summary>
        public virtual string LoadCustomJsFromConfig()
        {
            string content;
            string resourceName = "Bueffeln.Config.CustomJs.js";

            using (var stream = LoadResourceStream(configAssembly, resourceName))
            using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
            {
                content = reader.ReadToEnd();
            }

            return content;
        }
    }
}

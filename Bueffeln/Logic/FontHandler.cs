/*
 * Builds a CSS fragment that embeds the configured TrueType fonts as base64 data URLs, so HTML
 * content can use them without separate font files.
 */
using System;
using Bueffeln.Shared;

namespace Bueffeln.Logic
{
    public class FontHandler : IFontHandler
    {
        /// <summary>
        /// BueffelnFont is always declared and set on body. BueffelnFont2 and BueffelnFontBold are
        /// only declared, so the HTML must name them itself. Any exception while loading or
        /// encoding makes the whole method return an empty string, dropping any font already built.
        /// </summary>
        public string GetHtmlStyleForCustomFont(bool withFont2 = false, bool withFontBold = false)
        {
            try
            {
                string fontFile;
                string embeddedHtmlFontString;

                // The whole font file is read into memory. Base64 encoding makes the string about
                // four thirds of the file size, so a 300 KB font adds about 400 KB of CSS.
                fontFile = Convert.ToBase64String(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadFontFileFromConfig().ToByteArray());
                embeddedHtmlFontString = "@font-face {font-family: BueffelnFont;" +
                                         "src: url(data:font/ttf;base64," + fontFile + ") format('truetype');}" +
                                         "body{font-family: BueffelnFont;}";

                if (withFont2)
                {
                    fontFile = Convert.ToBase64String(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadFont2FileFromConfig().ToByteArray());
                    embeddedHtmlFontString = embeddedHtmlFontString + "@font-face {font-family: BueffelnFont2;" +
                                         "src: url(data:font/ttf;base64," + fontFile + ") format('truetype');}";
                }

                if (withFontBold)
                {
                    fontFile = Convert.ToBase64String(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadFontBoldFileFromConfig().ToByteArray());
                    embeddedHtmlFontString = embeddedHtmlFontString + "@font-face {font-family: BueffelnFontBold;" +
                                         "src: url(data:font/ttf;base64," + fontFile + ") format('truetype');}";
                }

                return embeddedHtmlFontString;
          
            }
            catch
            {
                return "";
            }
        }
    }
}

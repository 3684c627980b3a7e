/*
 * Looks up translated texts in an XML document of Translation elements, each with a key attribute
 * and one attribute per language tag. The document is loaded once through the embedded resource
 * service and then cached. Lookups fall back from the language tag to en, then de, and finally to
 * the key itself. BbCode texts are cut to one [tag] section in the same order. TranslateFormatted
 * turns [b] and [l] markup into Xamarin.Forms spans.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using Xamarin.Forms;

using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;

namespace Bueffeln.Logic
{
    public class LanguageHandler : ILanguageHandler
    {
        private XDocument translationXml;

        public string Translate(string key)
        {
            var xml = GetTranslationXml(key);
            // A missing or empty value moves on to the next fallback, so an untranslated key is
            // shown as its own name.
            var value = GetAttributeValueForKey(xml, key, GetLanguageTag());

            if (string.IsNullOrEmpty(value)) {
                value = GetAttributeValueForKey(xml, key, "en");
                if (string.IsNullOrEmpty(value)) {
                    value = GetAttributeValueForKey(xml, key, "de");

                    if (string.IsNullOrEmpty(value)) {
                        value = key;
                    }
                }
            }

            // Turns the two-character sequence backslash-n stored in the XML into a real line
            // break.
            return value.Replace("\\n", "\n");
        }

        public string TranslateFromBbCode(string bbCode)
        {
            if (string.IsNullOrEmpty(bbCode)) {
                return "";
            }
            var tag = GetLanguageTag();

            var startTag = "[" + tag + "]";
            var endTag = "[/" + tag + "]";

            // A section is used only when both tags occur and the first end tag follows the first
            // start tag.
            if (!bbCode.Contains(startTag) || !bbCode.Contains(endTag) || bbCode.IndexOf(endTag) < bbCode.IndexOf(startTag)) {
                startTag = "[en]";
                endTag = "[/en]";
                if (!bbCode.Contains(startTag) || !bbCode.Contains(endTag) || bbCode.IndexOf(endTag) < bbCode.IndexOf(startTag)) {
                    startTag = "[de]";
                    endTag = "[/de]";
                    if (!bbCode.Contains(startTag) || !bbCode.Contains(endTag) || bbCode.IndexOf(endTag) < bbCode.IndexOf(startTag)) {
                        // With no usable section, the whole input is returned unchanged.
                        return bbCode;
                    }
                }
            }

            // Example: [de]Hallo[/de][en]Hi[/en] with tag de yields Hallo.
            string value = bbCode.Substring(bbCode.IndexOf(startTag) + startTag.Length);
            value = value.Substring(0, value.IndexOf(endTag));

            return value;
        }

        private string GetLanguageTag()
        {
            var tag = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            return "de";
        }

        public virtual XDocument GetTranslationXml(string key)
        {
            // The document is loaded on the first call and kept; the key argument plays no part in
            // loading.
            if (translationXml == null) {
                translationXml = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadLanguageFromConfig();
            }
            return translationXml;
        }

        public bool TranslationExists(string key)
        {
            // This reads the cached field directly, so it returns false until GetTranslationXml
            // has loaded the document.
            return ContainsKey(translationXml, key);
        }

        protected bool ContainsKey(XDocument xml, string key)
        {
            if (xml == null) {
                return false;
            }
            return xml.Descendants("Translation").Any(a => a.Attribute("key").Value == key);
        }

        protected string GetAttributeValueForKey(XDocument xml, string key, string attribute)
        {
            if (xml == null) {
                return null;
            }
            // Takes the first Translation with a matching key. A missing language attribute yields
            // null, which Translate treats as untranslated.
            return xml.Descendants("Translation").Where(a => a.Attribute("key").Value == key)
                .Select(a => a.Attribute(attribute)?.Value).FirstOrDefault();
        }

        public FormattedString TranslateFormatted(string key, double fontSize)
        {
            string translation = Translate(key);
            FormattedString result = new FormattedString();
            // All [b] sections are consumed before any [l] section. Example: 'A [b]B[/b] C' gives
            // a plain span 'A ', a bold span 'B', and later a final plain span ' C'.
            while (translation.Contains("[b]") && translation.IndexOf("[/b]") > translation.IndexOf("[b]"))
            {
                if (translation.IndexOf("[b]") > 0)
                {
                    var span1 = BueffelnHelper.CreateSpan(fontSize, translation.Substring(0, translation.IndexOf("[b]")), false);
                    result.Spans.Add(span1);
                }

                translation = translation.Substring(translation.IndexOf("[b]") + 3);
                var span2 = BueffelnHelper.CreateSpan(fontSize, translation.Substring(0, translation.IndexOf("[/b]")), true);
                result.Spans.Add(span2);

                translation = translation.Substring(translation.IndexOf("[/b]") + 4);
            }

            // The same steps apply to [l], passing true as the last CreateSpan argument instead of
            // marking the span bold.
            while (translation.Contains("[l]") && translation.IndexOf("[/l]") > translation.IndexOf("[l]"))
            {
                if (translation.IndexOf("[l]") > 0)
                {
                    var span1 = BueffelnHelper.CreateSpan(fontSize, translation.Substring(0, translation.IndexOf("[l]")), false, false);
                    result.Spans.Add(span1);
                }
                translation = translation.Substring(translation.IndexOf("[l]") + 3);
                var span2 = BueffelnHelper.CreateSpan(fontSize, translation.Substring(0, translation.IndexOf("[/l]")), false, true);
                result.Spans.Add(span2);

                translation = translation.Substring(translation.IndexOf("[/l]") + 4);
            }

            // Text after the last processed tag becomes a final plain span; an empty remainder
            // adds none.
            if (translation.Length > 0)
            {
                var span2 = BueffelnHelper.CreateSpan(fontSize, translation, false, false);
                result.Spans.Add(span2);
            }

            return result;
        }
    }
}

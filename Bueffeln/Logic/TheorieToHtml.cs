/*
 * Builds the HTML strings that a web view shows for a Theorie card. KarteHtmlToFullHtml nests a
 * header spacer and the theory div, which holds the title, the converted BB-code text and
 * back/next buttons, into a body fragment. WrapHtmlBody turns such a fragment into a full
 * document: script packages, generated JavaScript settings, then CSS. GetTheorieInfoHtml builds a
 * complete document in one step, with no buttons and with swipe turned off. The constructor loads
 * the arrow icon once as base64, and both buttons reuse it.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;
using System;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    public class TheorieToHtml : ITheorieToHtml
    {
        /// <summary>
        /// Base64 text of the PNG arrow icon, set in the constructor and embedded as a data URL in
        /// both navigation buttons.
        /// </summary>
        protected string buttonIcon;

        public TheorieToHtml()
        {
            // The service lookup runs during construction, so the embedded resource handler must
            // already be registered before an instance is created.
            buttonIcon = Convert.ToBase64String(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Frage.icn_weiter.png").ToByteArray());
        }

        public string GetHeaderline(Theorie theorie)
        {
            // Returns the same empty 25-pixel-high div for every Theorie, as a spacer at the top.
            return "<div style='height: 25px; width: 100%;'></div>";
        }

        public string KarteHtmlToFullHtml(Theorie theorie)
        {
            // The nesting is HeaderWrapper with the spacer, then a scroll area of class theorie
            // holding FrageWrapper with the theory div. This is only a body fragment; it needs
            // WrapHtmlBody to get its scripts and styles.
            string html =
                "" +
                    "<div class='HeaderWrapper'>"
                        + GetHeaderline(theorie) +
                    "</div>"
                    + "<div class='scrollarea theorie'>"

                    + "<div class='FrageWrapper'>"
                        + GetTheorieDiv(theorie) +
                    "</div>"

                + "</div>";

            return html;
        }

        public string GetTheorieDiv(Theorie theorie)
        {
            string aussprache = "";

            // The read-aloud block is built only when that setting is on. It sits above the
            // Theorie div and its height is capped at 35px.
            if (BueffelnHelper.GetSettings().VorlesefunktionEnabled)
            {
                aussprache = "<div style='padding-top:8px;padding-left:6px;max-height:35px;'>" + BueffelnHelper.GetService<IBbCodeConverter>().ToTextToSpeech(theorie.Text) + "</div>";
            }

            bool showButtons = true;
            string buttons = "";
            string text = "";

            Color blueButtons = BueffelnHelper.GetStyle().Blue;

            // The title Bezeichnung is reduced to plain text and shown in the style's blue. The
            // body text is then converted to HTML together with the card's obj_id.
            text += "<div class='theorieHeader' style='color: " + blueButtons.ToHexString() + "; font-family: BueffelnFont2;; font-size: 24px; margin-bottom: 10px;'><span>" + BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToText(theorie.Bezeichnung) + "</span></div>";
            text += BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToHtml(theorie.Text, theorie.obj_id, null);


            if (showButtons == true)
            {
                // Zurück calls swiperight(true) and Weiter calls swipeleft(true). Both functions
                // come from the page's scripts, so the buttons only work inside the wrapped
                // document.
                buttons += "<div class='theorieButtonGroup' style='display: flex; justify-content: center;'><button class='ZurueckButton' style='width: 125px;background-color: " + blueButtons.ToHexString() + ";' onclick='swiperight(true);'>";
                // The same arrow icon is rotated 180 degrees so it points back. The negative
                // margins place it beside the label without widening the button.
                buttons += "<div style='display:flex;'><div style='width: 25px;margin-left: -25px;margin-right: 10px;background-image: url(data:image/png;base64," + buttonIcon + ");background-repeat: no-repeat;background-position: right center;transform: rotate(180deg);'></div><div>Zurück</div></div>";
                buttons += "</button>";

                buttons += "<button class='WeiterButton' style='width: 125px;background-color: " + blueButtons.ToHexString() + ";' onclick='swipeleft(true);'>";
                buttons += "<div style='display:flex;'><div>Weiter</div><div style='width: 25px;margin-left: 15px;margin-right: -25px;background-image: url(data:image/png;base64," + buttonIcon + ");background-repeat: no-repeat;background-position: right center;'></div></div>";
                buttons += "</button></div>";
            }

            string inlineCss = "";

            string html =
                aussprache +
                "<div class=\"Theorie\"" + inlineCss + ">" +
                text +
                    buttons +
                "</div>";

            return html;
        }

        public string WrapHtmlBody(string htmlBody, int height)
        {
            // Swipe is requested here, but LoadCustomJs can still turn it off from configuration.
            string javascript = LoadCustomJs(height, true);
            string cssFragen = "<style>" + BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadFrageStyleFromConfig() + BueffelnHelper.GetService<IFontHandler>().GetHtmlStyleForCustomFont(true) + "</style>";

            // On iOS with the compact view, text scaling drops from 100% to 85%. The Replace only
            // takes effect if the stylesheet contains exactly that declaration string.
            if (Device.RuntimePlatform == "iOS" && BueffelnHelper.GetSettings().KompakteFragenansichtEnabled)
            {
                cssFragen = cssFragen.Replace("-webkit-text-size-adjust: 100%;", "-webkit-text-size-adjust: 85%;");
            }

            string html = "<!DOCTYPE html><html><head>";
            html += "<meta charset=\"UTF-8\">";
            html += "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0, user-scalable=no\">";
            // Library packages load first, then the generated variables and custom script, then
            // the CSS.
            html += "<script type=\"text/javascript\">" + BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadJavascriptPackagesFromConfig() + "</script>" +
                    "    <script type=\"text/javascript\">" + javascript + "</script>" +
                    cssFragen
                + "</head>";

            html += "<body class=\"deselect\">";
            html += "<div data-role='page' id='contentDiv' class='ui-content'>";
            html += htmlBody;
            html += "</div>";
            html += "</body></html>";

            return html;
        }

        /// <summary>
        /// Builds the same head as WrapHtmlBody, but wraps the title and text in a div of class
        /// Frage without navigation buttons.
        /// </summary>
        public string GetTheorieInfoHtml(Theorie theorie, int height)
        {
            string aussprache = "";

            if (BueffelnHelper.GetSettings().VorlesefunktionEnabled)
            {
                aussprache = "<div style='padding-top:8px;padding-left:6px;max-height:35px;'>" + BueffelnHelper.GetService<IBbCodeConverter>().ToTextToSpeech(theorie.Text) + "</div>";
            }

            string text = "";

            Color blueButtons = BueffelnHelper.GetStyle().Blue;

            text += "<div style='color: " + blueButtons.ToHexString() + "; font-family: BueffelnFont2;; font-size: 24px; margin-bottom: 10px;'><span>" + BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToText(theorie.Bezeichnung) + "</span></div>";
            text += BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToHtml(theorie.Text, theorie.obj_id, null);


            aussprache +=
                "<div class=\"Frage\">" +
                    text +
                "</div>";

            // Passing false makes allowSwipeNextFrage always false in this document.
            string javascript = LoadCustomJs(height, false);
            string cssFragen = "<style>" + BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadFrageStyleFromConfig() + BueffelnHelper.GetService<IFontHandler>().GetHtmlStyleForCustomFont(true) + "</style>";

            if (Device.RuntimePlatform == "iOS" && BueffelnHelper.GetSettings().KompakteFragenansichtEnabled)
            {
                cssFragen = cssFragen.Replace("-webkit-text-size-adjust: 100%;", "-webkit-text-size-adjust: 85%;");
            }

            string html = "<!DOCTYPE html><html><head>";
            html += "<meta charset=\"UTF-8\">";
            html += "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0, user-scalable=no\">";
            html += "<script type=\"text/javascript\">" + BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadJavascriptPackagesFromConfig() + "</script>" +
                    "    <script type=\"text/javascript\">" + javascript + "</script>" +
                    cssFragen
                + "</head>";

            html += "<body class=\"deselect\">";
            html += "<div data-role='page' id='contentDiv' class='ui-content'>";
            html += aussprache;
            html += "</div>";
            html += "</body></html>";

            return html;
        }

        private string LoadCustomJs(int height, bool allowSwipe)
        {
            string js = "";

            // Each flag is written as a JavaScript literal true or false. The declarations come
            // before the appended custom script so that script can read them.
            js += $"var isPruefungsmodus = {(BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.pruefung ? "true" : "false")};";
            js += $"var multipleChoiceOnlyOneAnswerPossible = {(BueffelnHelper.GetService<IConfigurationHandler>().GetMultipleChoiceOnlyOneAnswerPossible() ? "true" : "false")};";
            js += $"var withAnimation = {(DeviceInformationHandler.DeviceInformation.CanSwipeAnimation ? "true" : "false")};";

            // Configuration can only narrow the caller's choice. If the caller passes true and
            // configuration says false, the result is false. If the caller passes false,
            // configuration is not read.
            if (allowSwipe)
            {
                allowSwipe = BueffelnHelper.GetService<IConfigurationHandler>().GetHtmlBlaetternMitSwipeErlauben();
            }

            js += $"var allowSwipeNextFrage = {(allowSwipe ? "true" : "false")};";
            // The height is inserted as an integer, so 600 gives "var initHeight = 600;".
            js += $"var initHeight = {height};";

            return js + BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadCustomJsFromConfig();

        }
    }
}

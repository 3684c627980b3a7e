/*
 * Produces the HTML pieces shared by all question renderers: the document head with scripts and
 * styles, the footer, the coloured header line with icons, the resolve button, hint links, the
 * sticky wrapper and the watermark background. The output depends on the question's AbfrageStatus,
 * on whether the IFrageHandler mode is Pruefung, on the platform and on user settings. The
 * instance keeps a running count of consecutive correct answers between calls, so the button texts
 * depend on what was rendered before.
 */
using System;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    public class FrageToHtml_BaseLogic : IFrageToHtml_BaseLogic
    {
        protected Color richtigColor;
        protected Color falschColor;
        protected Color unbeantwortetColor;
        protected Color unbeantwortetExamColor;
        /// <summary>
        /// Counts consecutive correct answers seen by GetButtonText. It rises with each correct
        /// render, resets to zero on a wrong one and lasts as long as this instance.
        /// </summary>
        private int countStreak;

        public FrageToHtml_BaseLogic()
        {
            richtigColor = BueffelnHelper.LoadColorFromStyle("Frage_RichtigBeantwortet");
            falschColor = BueffelnHelper.LoadColorFromStyle("Frage_FalschBeantwortet");
            unbeantwortetColor = BueffelnHelper.LoadColorFromStyle("DefaultButtonColor");
            unbeantwortetExamColor = BueffelnHelper.LoadColorFromStyle("DefaultExamColor");
            countStreak = 0;
        }

        /// <summary>
        /// Three cases are checked in order. A resolved or closed question gets a green or red
        /// button with feedback text that moves on. In Pruefung mode an unanswered question gets
        /// the exam colour and a move-on text. Otherwise the button resolves the question and shows
        /// no arrow.
        /// </summary>
        public string GetResolveButton(FrageState frageState)
        {

            if (frageState.AbfrageStatus == AbfrageStatus.Geloest || frageState.AbfrageStatus == AbfrageStatus.Abgeschlossen)
            {
                Color buttonColor = frageState.IsCorrect ? richtigColor : falschColor;

                return GetResolveButton(buttonColor, GetButtonText(frageState), "callWeiterButton();", true);
            }
            if (BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Pruefung)
            {
                return GetResolveButton(this.unbeantwortetExamColor, BueffelnHelper.Translate("zuNaechsterFrage"), "callWeiterButton();", true);
            }
            return GetResolveButton(this.unbeantwortetColor, BueffelnHelper.Translate("aufloesen"), "resolve();", false);
        }

        /// <summary>
        /// The counter changes as a side effect of rendering: each call with a correct answer
        /// advances the streak.
        /// </summary>
        private string GetButtonText(FrageState frageState)
        {
            var rnd = new Random();

            if (frageState.IsCorrect)
            {
                countStreak++;

                // The upper bound of Random.Next is exclusive, so normal praise uses the keys
                // AntwortRichtig0 to AntwortRichtig7.
                int textNr = rnd.Next(0, 8);

                // Every fifth consecutive correct answer shows a streak text instead. Example: at
                // countStreak 10, 10 % 5 is 0, so the code picks StreakText1 or StreakText2 and
                // appends "10 Antworten in Folge richtig".
                if (countStreak % 5 == 0 && countStreak != 0) //Streak-Text
                {
                    textNr = rnd.Next(1, 3);
                    return BueffelnHelper.Translate($"StreakText{textNr}") + " " + countStreak.ToString() + " Antworten in Folge richtig";
                }
                return BueffelnHelper.Translate($"AntwortRichtig{textNr}");
            }

            // A wrong answer ends the streak and picks one of AntwortFalsch0 to AntwortFalsch4.
            countStreak = 0;

            int textNrFalsch = rnd.Next(0, 5);
            return BueffelnHelper.Translate($"AntwortFalsch{textNrFalsch}");
        }

        /// <summary>
        /// The colour is written as hex for both background and border. With the arrow flag, the
        /// next-arrow PNG is inlined as a base64 data URL pinned to the right. The onclick string
        /// goes inside a single-quoted attribute, so it must not contain single quotes.
        /// </summary>
        private string GetResolveButton(Color color, string text, string onclick, bool weiterPfeilAnzeigen)
        {
            string html = "";
            html += "<button class='resolveButton' type='button' style='background-color:" + color.ToHexString() + ";border-color:" + color.ToHexString() + ";";
            if (weiterPfeilAnzeigen)
            {
                html += "background-image: url(data:image/png;base64," + Convert.ToBase64String(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Frage.icn_weiter.png").ToByteArray()) + ");";
                html += "background-repeat: no-repeat;";
                html += "background-position: right center;";
            }
            html += "' onclick='" + onclick + "'>" + text + "</button>";
            return MakeSticky(html);
        }

        /// <summary>
        /// Adds a top margin only on iOS. The button calls the page's hinweisButton script
        /// function.
        /// </summary>
        public virtual string GetHinweisButton()
        {
            return "<div class='Hinweis'><b>" +
                   "<button class='hinweisButton' type='button' onclick='hinweisButton();' " + (Device.RuntimePlatform == "iOS" ? "style='margin-top:15px'" : "") + ">" +
                   BueffelnHelper.Translate("Lernen_HinweisAnzeigen") +
                   " </button></b></div>";
        }

        /// <summary>
        /// antwortId is placed inside double quotes in the script call, so it must not contain
        /// quotes.
        /// </summary>
        public virtual string GetAntwortHinweisLink(string antwortId)
        {
            return "<span class='AntwortHinweisLink' onclick='antwortHinweisButton(\"" + antwortId + "\");'>" +
                   BueffelnHelper.Translate("Lernen_HinweisAnzeigen") 
                   +"</span>";
        }

        /// <summary>
        /// Wraps the element in a spacer div, preceded by a sticky-anchor marker. On iOS with the
        /// compact view enabled, the spacer's vertical margins shrink to 2px.
        /// </summary>
        public string MakeSticky(string element)
        {
            string html = "";
            string style = "";
            if (Device.RuntimePlatform == "iOS" && BueffelnHelper.GetSettings().KompakteFragenansichtEnabled)
            {
                style = "style='margin-top:2px;margin-bottom:2px;'";
            }
            html += "<div class='resolveButtonSpacer' " + style + ">";
            html += "<div class='sticky-anchor'></div>";
            html += element;
            html += "</div>";
            return html;
        }

        public string GetHeaderline(FrageState frageState)
        {
            Color hintergrund;
            // In Pruefung mode an unresolved question always uses the exam colour. Otherwise the
            // header is green or red when the question is closed, or when it is resolved and not
            // of type Single. A resolved Single question keeps the unanswered colour.
            if (BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Pruefung && frageState.AbfrageStatus != AbfrageStatus.Geloest && frageState.AbfrageStatus != AbfrageStatus.Abgeschlossen)
            {
                hintergrund = BueffelnHelper.LoadColorFromStyle("DefaultExamColor");
            }
            else
            {
                var hintergrundColor = (frageState.AbfrageStatus == AbfrageStatus.Geloest && frageState.Frage.Fragentyp != FragenTyp.Single) || frageState.AbfrageStatus == AbfrageStatus.Abgeschlossen
                                       ? (frageState.IsCorrect ? richtigColor : falschColor)
                                       : unbeantwortetColor;
                hintergrund = hintergrundColor;
            }

            string html = "<div class='headerzeile' style='background-color:" + hintergrund.ToHexString() + ";'>";
            html += "<span>" + frageState.FrageHeaderText + "</span>";

            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(false);

            // The remember icon appears outside Pruefung mode, or inside it when the current theme
            // allows remembering questions. Both icon states are written, and visibility picks
            // one, so script can switch them without reloading.
            if (BueffelnHelper.GetService<IFrageHandler>().Modus != AbfrageModus.Pruefung || BueffelnHelper.GetService<IThemaAccess>().AllowFrageMerkenInPruefungsmodus(thema.obj_id))
            {
                html += "<div onclick='fragemerken();' style='z-index:99;width:45px;' class='icon'>";
                var icnFrageMerken = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Frage.icn_fragemerken.png").ToByteArray();
                html += "<img class='fragemerkenicon' style='z-index:99;max-width:100%;position: absolute;max-height: 45px;visibility:" + (frageState.IsFrageGemerkt ? "hidden" : "visible") + ";' src='data:image/png;base64," + Convert.ToBase64String(icnFrageMerken) + "' />";
                var icnFrageMerkenClicked = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Frage.icn_fragemerken_clicked.png").ToByteArray();
                html += "<img class='fragemerkeniconclicked' style='z-index:99;max-width:100%;position: absolute;max-height: 45px;visibility:" + (frageState.IsFrageGemerkt ? "visible" : "hidden") + ";' src='data:image/png;base64," + Convert.ToBase64String(icnFrageMerkenClicked) + "' />";
                html += "</div>";
            }

            // The report-error icon is always present, and subclasses may swap its image through
            // GetIconFehlerMelden.
            var icnFehlerMelden = GetIconFehlerMelden();
            html += "<div onclick='animateFehlerMeldenIconInvokeCSCode(this);' class='icon'><img style='max-height:38px;' src='data:image/png;base64," + Convert.ToBase64String(icnFehlerMelden) + "' /></div>";

            // The fullscreen toggle appears only outside Pruefung mode. Both images are written,
            // and the FrageVollbild setting decides which one is displayed.
            if (BueffelnHelper.GetService<IFrageHandler>().Modus != AbfrageModus.Pruefung)
            {
                html += "<div onclick='vollbild();' style='width:20px; padding-top: 8px' class='icon'>";
                var icnVollbildOff = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Frage.icon_fullscreen.png").ToByteArray();
                html += "<img class='vollbildicon' style='max-height: 20px;display:" + (BueffelnHelper.GetSettings().FrageVollbild ? "none" : "block") + ";' src='data:image/png;base64," + Convert.ToBase64String(icnVollbildOff) + "' />";
                var icnVollbildOn = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Frage.icon_minimieren.png").ToByteArray();
                html += "<img class='vollbildiconclicked' style='max-height: 20px;display:" + (BueffelnHelper.GetSettings().FrageVollbild ? "block" : "none") + ";' src='data:image/png;base64," + Convert.ToBase64String(icnVollbildOn) + "' />";
                html += "</div>";
            }

            // Hook for subclasses to append more content inside the header div; it is empty here.
            html += GetHeaderlineExtension(frageState);

            html += "</div>";

            return html;
        }

        protected virtual byte[] GetIconFehlerMelden()
        {
            return BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Frage.icn_fehlermelden.png").ToByteArray();
        }

        protected virtual string GetHeaderlineExtension(FrageState frageState)
        {
            return "";
        }

        /// <summary>
        /// Declares global script flags for exam mode, single-answer multiple choice and swipe
        /// animation. They come before the configured custom script in the same block, so that
        /// script can read them.
        /// </summary>
        private string LoadCustomJs()
        {
            string js = "";
            js += $"var isPruefungsmodus = {(BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Pruefung ? "true" : "false")};";
            js += $"var multipleChoiceOnlyOneAnswerPossible = {(BueffelnHelper.GetService<IConfigurationHandler>().GetMultipleChoiceOnlyOneAnswerPossible() ? "true" : "false")};";
            js += $"var withAnimation = {(DeviceInformationHandler.DeviceInformation.CanSwipeAnimation ? "true" : "false")};";
            js += BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadCustomJsFromConfig();
            return js;
        }

        /// <summary>
        /// Opens the document up to the open content div. GetHtmlFooter closes that div, so the two
        /// must be used as a pair around the card markup.
        /// </summary>
        public string GetHtmlHeader(FrageState frageState)
        {
            string script = LoadCustomJs();

            string style = $"<style>" +
                BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadFrageStyleFromConfig()
                + BueffelnHelper.GetService<IFontHandler>().GetHtmlStyleForCustomFont() +
                "</style>";

            // The text-size reduction works by plain text replacement, so it applies only if the
            // loaded stylesheet contains that exact declaration.
            if (Device.RuntimePlatform == "iOS" && BueffelnHelper.GetSettings().KompakteFragenansichtEnabled)
            {
                style = style.Replace("-webkit-text-size-adjust: 100%;", "-webkit-text-size-adjust: 85%;");
            }

            var html =
                        "<!DOCTYPE html>" +
                        "<html>" +
                        "<head>";
            html += "<meta charset=\"UTF-8\">";
            html += "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0, user-scalable=no\">";

            // The library scripts come first, then the flags and custom script, then the styles.
            html += "<script type=\"text/javascript\">" +
                    BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadJavascriptPackagesFromConfig() +
                    "</script>";

            html += "    <script type=\"text/javascript\">" + script + "</script>" + style + "</head>";

            html += "<body class=\"deselect\">";
            html += "<div data-role='page' id='contentDiv' class='ui-content'>";

            return html;
        }

        /// <summary>
        /// Adds two empty card containers, karte4 and karte5, and closes the contentDiv opened by
        /// the header. On jQuery's document ready it passes the web view height to setDeviceHeight.
        /// </summary>
        public string GetHtmlFooter(int webViewHeight, FrageState frageState)
        {
            string html = "";

            html += "<div id='karte4' class='karte ebene4'></div>";
            html += "<div id='karte5' class='karte ebene5'></div>";

            html += "</div>";

            html += "    <script type='text/javascript'>\r\n" +
                "                $( document ).ready(function() {\r\n" +
                "\t                setDeviceHeight(" + webViewHeight.ToString() + ");\r\n" +
                "                });\r\n" +
                "            </script>";

            html += "</body></html>";

            return html;
        }

        public string GetBackgroundBueffelStyle()
        {
            string style = "";

            var strBueffel = Convert.ToBase64String(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Frage.wasserzeichen.png").ToByteArray());

            // Watermark size: take the smaller screen side divided by 2.2, cap it at 296, and
            // scale the height by 268/296. Example: 720 gives 327, capped to 296 with height 268;
            // 400 gives 181 with height 163.
            int releventScreenWidthHeight = (int)(Math.Min(DeviceInformationHandler.DeviceInformation.ScreenWidth,
                                              DeviceInformationHandler.DeviceInformation.ScreenHeight) / 2.2);
            //Max 296 (Originalgröße des Bildes)
            releventScreenWidthHeight = Math.Min(releventScreenWidthHeight, 296);
            //Höhe :Breite Verhältnis von 268/296
            int releventScreenHeight = (int)(releventScreenWidthHeight * 268d / 296d);

            style += "background-size: " + releventScreenWidthHeight.ToString() + "px " + releventScreenHeight.ToString() + "px; background-image:url(data:image/png;base64," + strBueffel + ");background-position:bottom right;background-repeat:no-repeat;";

            return style;
        }

        /// <summary>
        /// Assembles a card's parts in a fixed order. Header and state stay outside the scroll
        /// area, while question, resolve button, answers and hint scroll over the watermark. Empty
        /// parts still produce their wrapper divs.
        /// </summary>
        public string KarteHtmlToFullHtml(KarteHtml karteHtml)
        {
            string html = "";

            html += "<div class='HeaderWrapper'>" + karteHtml.HeaderContent + "</div>";
            html += "<div class='StateWrapper'>" + karteHtml.StateContent + "</div>";
            html +=
                "<div class='scrollarea' style='" + BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().GetBackgroundBueffelStyle() + "'>";
            html += "<div class='FrageWrapper'>" + karteHtml.FrageContent + "</div>";
            html += "<div class='ResolveButtonWrapper'>" + karteHtml.ResolveButtonContent + "</div>";
            html += "<div class='AntwortWrapper'>" + karteHtml.AntwortContent + "</div>";
            
            html+= "<div class='HinweisWrapper'>" + karteHtml.HinweisContent+"</div>";
            
            html += "</div>";

            return html;
        }
    }
}

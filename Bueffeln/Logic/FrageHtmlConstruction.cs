/*
 * Assembles the HTML of the question view from three cards: the current question, the next and the
 * one before. GetHtml strings the header, three card containers and the footer together, and each
 * container gets its card from IFrageStateHandler.GetFrageKarte and hands it to
 * obj.ConvertKarteToHtml. The class keeps no state of its own; every service, setting and style is
 * fetched through BueffelnHelper at the moment a part is built. The image and sorting question
 * types get their answer markup from private helpers. These read the learner's input from
 * GegebeneAntworten and switch their CSS classes and click handlers once the question is graded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Logic;
using Bueffeln.Interfaces;

namespace Bueffeln.Logic
{
    /// <summary>
    /// Builds the question page for the FrageHtml* classes. Every part is asked from obj, so an
    /// override in a FrageHtml* class changes that part wherever it is used. Header line, resolve
    /// button, hint button, footer and the card layout come from FrageToHtml_BaseLogic. The page
    /// calls back with invokeCSCode(action, "frageId_data") (CustomJs.js).
    /// </summary>
    public class FrageHtmlConstruction : IFrageHtmlConstruction
    {
        //--------------------------------------------------------------------------------------------------------------
        public string GetHtml(IFrageHtmlBase obj, int webViewHeight, FrageState frageState, FrageState frageState_Next, FrageState frageState_Before)
        {
            // Current card in ebene1, the next one in ebene2 and the one before in ebene3, as
            // FrageViewModel.SetHtml addresses them.
            return obj.GetSiteHeaderHtml() +
                   obj.CreateEbeneHtml(frageState, (int)KarteEbene.Primaer) +
                   obj.CreateEbeneHtml(frageState_Next, (int)KarteEbene.Sekundaer) +
                   obj.CreateEbeneHtml(frageState_Before, 3) +
                   obj.GetSiteFooterHtml(webViewHeight);
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetSiteHeaderHtml(IFrageHtmlBase obj)
        {
            // Two style blocks: the theme's colour variables come first, then the configured
            // question style followed by the font CSS. The iOS replacement below works on the text
            // of both blocks.
            string style = "<style>" + obj.GetCustomeCSS() + "</style>" +
                           "<style>" + BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadFrageStyleFromConfig() + obj.GetFontCss() + "</style>";

            // Same compact view rule as FrageToHtml_BaseLogic.GetHtmlHeader.
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS" && BueffelnHelper.GetSettings().KompakteFragenansichtEnabled)
            {
                // Only the exact spelling "-webkit-text-size-adjust: 100%;", with that spacing, is
                // matched; a rule written another way stays at its size.
                style = style.Replace("-webkit-text-size-adjust: 100%;", "-webkit-text-size-adjust: 85%;");
            }

            // The body and the div contentDiv are left open here, so the three card containers
            // that GetHtml appends after the header land inside that div.
            return "<!DOCTYPE html><html><head>" +
                   "<meta charset=\"UTF-8\">" +
                   "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0, user-scalable=no\">" +
                   "<script type=\"text/javascript\">" + BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadJavascriptPackagesFromConfig() + "</script>" +
                   style +
                   "</head>" +
                   "<body class=\"deselect\">" +
                   "<div data-role='page' id='contentDiv' class='ui-content'>";
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetCustomeCSS(IFrageHtmlBase obj)
        {
            // Style colours as CSS variables, as MessageBoxWebView does, so FrageStyle.css and the
            // markup (e.g. var(--green) in FrageHtmlInput) follow the app theme.
            var style = BueffelnHelper.GetStyle();
            // Each variable carries one colour of the current app style. For example, --green is
            // the colour of a correctly answered question and --red the colour of a wrong one.
            return ":root {" +
                   "--black: " + style.Black.ToHexString() + ";" +
                   "--grey: " + style.Gray.ToHexString() + ";" +
                   "--white: " + style.White.ToHexString() + ";" +
                   "--green: " + style.Frage_RichtigBeantwortet.ToHexString() + ";" +
                   "--red: " + style.Frage_FalschBeantwortet.ToHexString() + ";" +
                   "--lightGrey: " + style.LightGray.ToHexString() + ";" +
                   "--lightBlue: " + style.BueffelnButton_Blue.ToHexString() + ";" +
                   "--lightGreen: " + style.LightGreen.ToHexString() + ";" +
                   "--blue: " + style.DefaultButtonColor.ToHexString() + ";" +
                   "}";
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetFontCss(IFrageHtmlBase obj)
        {
            // obj is not used; the font CSS comes from IFontHandler alone.
            return BueffelnHelper.GetService<IFontHandler>().GetHtmlStyleForCustomFont();
        }

        //--------------------------------------------------------------------------------------------------------------
        public string CreateEbeneHtml(IFrageHtmlBase obj, FrageState frageState, int ebene)
        {
            // The neighbour cards may be of another type, so their card comes from the builder of
            // their own type.
            string html = $"<div id='karte{ebene}' class='karte ebene{ebene}'>";
            // A missing state or a missing Frage still produces the empty div, so each of the
            // three calls in GetHtml leaves a karte container on the page.
            if (frageState?.Frage != null)
            {
                // IFrageStateHandler supplies the card parts for this state, and obj decides how
                // they become markup.
                html += obj.ConvertKarteToHtml(frageState, BueffelnHelper.GetService<IFrageStateHandler>().GetFrageKarte(frageState));
            }
            html += "</div>";
            return html;
        }

        //--------------------------------------------------------------------------------------------------------------
        public string ConvertKarteToHtml(IFrageHtmlBase obj, FrageState frageState, KarteHtml karte)
        {
            // No state (no next or previous question) empties the card.
            if (frageState == null || karte == null)
            {
                return string.Empty;
            }
            // The base logic joins the card parts into the markup of the whole card.
            return BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().KarteHtmlToFullHtml(karte);
        }

        //--------------------------------------------------------------------------------------------------------------
        public KarteHtml CreateKarteHtmlObject(IFrageHtmlBase obj, FrageState frageState)
        {
            // Six parts make up one card. ResolveButtonContent carries the result of
            // GetButtonsHtml, which is the answer button together with the navigation buttons.
            return new KarteHtml()
            {
                StateContent = obj.GetFrageStateHtml(frageState),
                HeaderContent = obj.GetHeaderContainerHtml(frageState),
                FrageContent = obj.GetFrageContainerHtml(frageState),
                ResolveButtonContent = obj.GetButtonsHtml(frageState),
                AntwortContent = obj.GetAntwortHtml(frageState),
                HinweisContent = obj.GetHinweisButtonHtml(frageState)
            };
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetFrageStateHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // The page reads these fields of the card in ebene1; the type classes append FrageTyp,
            // and the page takes the first FrageTyp field. Only an open card holds input the page
            // still has to save (as in FrageViewModel.SaveUserInputAndCallAction).
            string status = IsBeantwortet(frageState) ? "closed" : frageState.AbfrageStatus == AbfrageStatus.SelectResult ? "selected" : "open";
            // frageState.Frage must be set here because its obj_id is read. A state in
            // SelectResult that is not yet Geloest or Abgeschlossen gives "selected", while
            // Geloest gives "closed".
            return "<input type='hidden' name='FrageState' value='" + status + "'>" +
                   $"<input type='hidden' name='FrageId' value='{frageState.Frage.obj_id}'>" +
                   obj.GetBookmarkHtml(frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetHeaderContainerHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // The header line and the exam's flag icon share one container, whose class reflects
            // the mark.
            return "<div class='" + obj.GetHeaderContainerClass(frageState) + "'>" +
                   obj.GetFrageHeaderHtml(frageState) +
                   obj.GetMarkedHtml(frageState) +
                   "</div>";
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetHeaderContainerClass(IFrageHtmlBase obj, FrageState frageState)
        {
            // A marked question gives "headerContainer markiert", and an unmarked one gives
            // "headerContainer".
            return "headerContainer" + (frageState.IsFrageMarkiert ? " markiert" : string.Empty);
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetFrageHeaderHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // Number, bookmark, error report and full screen icons, plus what an extension adds.
            return BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().GetHeaderline(frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetMarkedHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // Marking a question to come back to it is offered in the exam, where the jump list
            // shows the mark.
            if (BueffelnHelper.GetService<IFrageHandler>().Modus != AbfrageModus.Pruefung)
            {
                // Outside the exam no flag icon is rendered, so the question cannot be marked in
                // the learning mode.
                return string.Empty;
            }
            // Clicking calls the page function fragemarkieren with the icon. The markiert class
            // shows the current mark when the card is rendered.
            return "<div class='frageMarkieren" + (frageState.IsFrageMarkiert ? " markiert" : string.Empty) + "' onclick='fragemarkieren(this);'>&#9873;</div>";
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetBookmarkHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // The bookmark icons are part of the header line; this field tells the page which one
            // is showing.
            return "<input type='hidden' name='FrageGemerkt' value='" + (frageState.IsFrageGemerkt ? "true" : "false") + "'>";
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetFrageContainerHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // Stays null unless the question's picture carries answer areas; then only the img tag
            // gets a handler of its own.
            Dictionary<string, Func<Match, int, string>> bbCodeExtend = null;
            // Pictures with answer areas on them are shown in the answer part, under the areas.
            if (HasBildbereiche(frageState))
            {
                // The handler returns an empty string, so every img tag disappears from the
                // question text. GetBildauswahlHtml renders those pictures again beneath the
                // areas.
                bbCodeExtend = new Dictionary<string, Func<Match, int, string>>() { { "img", (match, matchIndex) => string.Empty } };
            }

            // The text goes through GetFragentext, so an ImageSwipe question shows the text taken
            // from its JSON and not the raw JSON.
            return "<div class='frageDiv " + obj.GetFrageContainerClass(frageState) + "'>" +
                       obj.GetVorlesenHtml(frageState) +
                       "<div class='frageText'>" +
                           BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToHtml(GetFragentext(frageState), frageState.Frage.obj_id, bbCodeExtend, true) +
                       "</div>" +
                   "</div>";
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetFrageContainerClass(IFrageHtmlBase obj, FrageState frageState)
        {
            // The stylesheet can tell the exam ("pruefung") from the learning mode ("lernen") by
            // this class.
            return BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Pruefung ? "pruefung" : "lernen";
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetVorlesenHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // Without the read-aloud setting, neither the question nor any answer gets a
            // text-to-speech div.
            if (!BueffelnHelper.GetSettings().VorlesefunktionEnabled)
            {
                return string.Empty;
            }
            // The question text goes through GetFragentext here too, so the spoken text matches
            // the displayed text.
            return "<div class='vorlesen'>" + BueffelnHelper.GetService<IBbCodeConverter>().ToTextToSpeech(GetFragentext(frageState)) + "</div>";
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetVorlesenHtml(IFrageHtmlBase obj, Antwort antwort)
        {
            if (!BueffelnHelper.GetSettings().VorlesefunktionEnabled)
            {
                return string.Empty;
            }
            // An answer's spoken text uses the class vorlesenAntwort, which keeps it apart from
            // the question's vorlesen div.
            return "<div class='vorlesenAntwort'>" + BueffelnHelper.GetService<IBbCodeConverter>().ToTextToSpeech(antwort.Antworttext) + "</div>";
        }

        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Answer markup of the types that bring none of their own. Each input of the learner is
        /// sent at once as saveUserInputAction in the form the type's resolver reads.
        /// </summary>
        public string GetAntwortHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // The types named below get interactive markup from the private helpers. Every other
            // type falls through to a plain list of the answer texts.
            switch (frageState.Frage.Fragentyp)
            {
                case FragenTyp.ImageSelection:
                    // false selects the single-choice rule, under which an answer is right when
                    // IsKorrekt is set.
                    return GetBildauswahlHtml(frageState, false);
                case FragenTyp.MultiImageSelection:
                    // true selects the ordered rule, under which the n-th tap must hit the answer
                    // with Zuordnung n.
                    return GetBildauswahlHtml(frageState, true);
                case FragenTyp.ImageSwipe:
                    return GetImageSwipeHtml(frageState);
                case FragenTyp.TextSequenz:
                    return GetTextSequenzHtml(obj, frageState);
                case FragenTyp.SwipePool:
                    return GetSwipePoolHtml(obj, frageState);
                case FragenTyp.SwipePoolLetters:
                    return GetSwipePoolLettersHtml(frageState);
                default:
                    // The default list has no click handlers and does not mark given or correct
                    // answers. Each text is rendered with the Frage's obj_id, because ToHtml
                    // receives no answer id.
                    return "<div class='antwortDiv'>" +
                           string.Concat(frageState.Antworten.Select(a => "<div class='antwortText'>" + obj.GetVorlesenHtml(a) + ToHtml(frageState, a.Antworttext) + "</div>")) +
                           "</div>";
            }
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetButtonsHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // The order is previous, question overview (exam only), theory (only with a
            // theorie_id) and next. A button that is not offered adds an empty string.
            string navigation = obj.GetPreviousFrageButtonHtml(frageState) +
                                obj.GetFrageuebersichtButtonHtml(frageState) +
                                obj.GetFrageHelpButtonHtml(frageState) +
                                obj.GetNextFrageButtonHtml(frageState);

            // The wrapper div is left out only when every navigation part is empty, which with
            // these defaults cannot happen because previous and next are always rendered; an obj
            // that overrides them can change that.
            return obj.GetAntwortButtonsHtml(frageState) +
                   (string.IsNullOrEmpty(navigation) ? string.Empty : "<div class='navigationButtons'>" + navigation + "</div>");
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetFrageuebersichtButtonHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // The overview of all questions is offered only in the exam.
            if (BueffelnHelper.GetService<IFrageHandler>().Modus != AbfrageModus.Pruefung)
            {
                return string.Empty;
            }
            // The label is translated, and the page function fragenuebersicht handles the click.
            return "<button class='fragenuebersichtButton' type='button' onclick='fragenuebersicht();'>" + BueffelnHelper.Translate("Fragen") + "</button>";
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetAntwortButtonsHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // Colour, text and sticky frame come from FrageToHtml_BaseLogic; the click is the one
            // obj gives for the state.
            string button = BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().GetResolveButton(frageState);
            // Only the first onclick attribute in the button markup is replaced. If the base
            // logic's button has none, it is returned unchanged and keeps no handler.
            return new Regex("onclick='[^']*'").Replace(button, obj.GetAntwortButtonJsAction(frageState), 1);
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetAntwortButtonJsAction(IFrageHtmlBase obj, FrageState frageState)
        {
            // A graded question, and any question in the exam, goes on to the next one.
            if (IsBeantwortet(frageState) || BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Pruefung)
            {
                // This is the same handler that the next button uses, so the resolve button moves
                // on after grading and in the exam.
                return "onclick='callWeiterButton();'";
            }
            // Before grading, outside the exam, the button asks the page to grade the question.
            return "onclick='resolve();'";
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetPreviousFrageButtonHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // Rendered unconditionally; this method does not check whether a previous question
            // exists.
            return "<button class='frageBeforeButton' type='button' onclick='frageBefore();'>&#8249;</button>";
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetFrageHelpButtonHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // The theory button appears only when the question links to a theory entry.
            if (string.IsNullOrEmpty(frageState.Frage.theorie_id))
            {
                return string.Empty;
            }
            return "<button class='theorieButton' type='button' onclick='theorieAnzeigen();'>" + BueffelnHelper.Translate("Theorie") + "</button>";
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetNextFrageButtonHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // Like the previous button, this one is rendered without checking whether a next
            // question exists.
            return "<button class='nextFrageButton' type='button' onclick='callWeiterButton();'>&#8250;</button>";
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetHinweisButtonHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            // As in FrageToHtml_Base: the hint is offered once the question is graded.
            if (IsBeantwortet(frageState) && !string.IsNullOrEmpty(frageState.Frage.Hinweis))
            {
                // The hint button's markup comes from the base logic. The hint text itself is not
                // placed here.
                return BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().GetHinweisButton();
            }
            return string.Empty;
        }

        //--------------------------------------------------------------------------------------------------------------
        public string GetSiteFooterHtml(IFrageHtmlBase obj, int webViewHeight)
        {
            // The script comes before the footer, whose ready handler calls setDeviceHeight.
            return "<script type=\"text/javascript\">" + obj.LoadCustomeJavascript(webViewHeight) + "</script>" +
                   BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().GetHtmlFooter(webViewHeight, null);
        }

        //--------------------------------------------------------------------------------------------------------------
        public string LoadCustomeJavascript(IFrageHtmlBase obj, int webViewHeight)
        {
            // The flags are declared before CustomJs.js, which reads them.
            string js = "";
            // Each flag is written as a JavaScript literal true or false, read when the page is
            // built.
            js += $"var isPruefungsmodus = {(BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Pruefung ? "true" : "false")};";
            js += $"var multipleChoiceOnlyOneAnswerPossible = {(BueffelnHelper.GetService<IConfigurationHandler>().GetMultipleChoiceOnlyOneAnswerPossible() ? "true" : "false")};";
            // Animated swiping depends on what the device reports, not on a setting.
            js += $"var withAnimation = {(DeviceInformationHandler.DeviceInformation.CanSwipeAnimation ? "true" : "false")};";
            js += $"var allowSwipeNextFrage = {(BueffelnHelper.GetService<IConfigurationHandler>().GetHtmlBlaetternMitSwipeErlauben() ? "true" : "false")};";
            // The height is written as a plain number; for example, 640 gives "var initHeight =
            // 640;".
            js += $"var initHeight = {webViewHeight};";
            // The configured script is appended after the flags so that it sees them when it runs.
            return js + BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadCustomJsFromConfig();
        }

        //--------------------------------------------------------------------------------------------------------------
        #region Antworten der Bild- und Sortierfragen

        /// <summary>
        /// Image selection: each Antwort is an area {Top, Left, Width, Height} in pixels of the
        /// question's picture, or else a tile with its own text or picture. Tapping sends
        /// "true|antwortId" (and "false|antwortId" to take a choice back in MultiImageSelection,
        /// where the order of the taps must follow Zuordnung).
        /// </summary>
        private string GetBildauswahlHtml(FrageState frageState, bool multi)
        {
            bool beantwortet = IsBeantwortet(frageState);
            // These are the tapped answers in the order of the taps. Any entry that is not an
            // Antwort is skipped.
            var gegeben = frageState.GegebeneAntworten.OfType<Antwort>().ToList();
            // The decision holds for the whole question: either all answers are areas or all are
            // tiles.
            bool bereiche = HasBildbereiche(frageState);

            // The multi attribute tells the page script whether a tap adds to an ordered list or
            // replaces the single choice.
            string html = "<div class='bildauswahlContainer" + (bereiche ? " bereiche" : string.Empty) + "' multi='" + (multi ? "true" : "false") + "'>";
            if (bereiche)
            {
                // Only the pictures of the question text, the text stays above.
                string bilder = string.Empty;
                // The converted text is thrown away. Only the img handler's side effect is wanted:
                // it converts the whole matched tag by itself and appends the result to bilder.
                BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToHtml(frageState.Frage.Fragentext, frageState.Frage.obj_id, new Dictionary<string, Func<Match, int, string>>()
                {
                    { "img", (match, matchIndex) => { bilder += BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToHtml(match.Groups["alles"].Value, frageState.Frage.obj_id, null, false); return string.Empty; } }
                }, false);
                // The collected pictures form the background over which the areas are positioned.
                html += "<div class='bildauswahlBild'>" + bilder + "</div>";
            }

            foreach (var antwort in frageState.Antworten)
            {
                // The index of the first occurrence in the tap list, or -1 for an answer that was
                // not tapped.
                int position = gegeben.IndexOf(antwort);
                // For a multi selection, the third tap (position 2) is right when Zuordnung is 3.
                // An answer that was not tapped gives 0 and counts as right only with Zuordnung 0.
                bool richtig = multi ? position + 1 == antwort.Zuordnung : antwort.IsKorrekt;

                string klasse = "noAnswer";
                if (beantwortet)
                {
                    // Once graded, a tapped answer shows "true" or "false". An untapped answer is
                    // framed as "trueBorder" if it was expected: every answer in a multi
                    // selection, only the correct ones otherwise.
                    klasse = position >= 0 ? (richtig ? "true" : "false") : (multi || antwort.IsKorrekt ? "trueBorder" : "noAnswer");
                }
                else if (position >= 0)
                {
                    // Before grading, a tapped answer is only highlighted and shows neither right
                    // nor wrong.
                    klasse = "selected";
                }

                // The number shows the order of the taps, after grading the expected one too.
                string nummer = multi && position >= 0 ? (position + 1).ToString() : string.Empty;
                // For a wrong answer after grading, the expected place is appended. Tapped second
                // but expected fourth gives "2 (4)", and an untapped answer gives " (4)".
                if (multi && beantwortet && !richtig)
                {
                    nummer += " (" + antwort.Zuordnung + ")";
                }

                // Once graded, areas and tiles lose their click handler, so the choice can no
                // longer change.
                string attribute = "antwortid='" + antwort.obj_id + "'" + (beantwortet ? string.Empty : " onclick='bildauswahl_clicked(this);'");
                // This can only parse because HasBildbereiche has already required JSON with a
                // positive width for every answer.
                var bereich = bereiche ? ImageSelectionJSONParser.parseAntwortJSON(antwort.Antworttext) : null;
                if (bereich != null)
                {
                    // The pixel box is written twice: as attributes that the script can read, and
                    // as an inline style that places the area over the picture.
                    html += "<div class='bildauswahlBereich " + klasse + "' " + attribute +
                            $" left='{bereich.Left}' top='{bereich.Top}' width='{bereich.Width}' height='{bereich.Height}'" +
                            $" style='left:{bereich.Left}px;top:{bereich.Top}px;width:{bereich.Width}px;height:{bereich.Height}px;'>" +
                            "<div class='bildauswahlNr'>" + nummer + "</div></div>";
                }
                else
                {
                    // A tile shows the answer's own text or picture, with pictures looked up under
                    // the answer's obj_id.
                    html += "<div class='bildauswahlKachel " + klasse + "' " + attribute + ">" +
                            ToHtml(frageState, antwort.Antworttext, antwort.obj_id) +
                            "<div class='bildauswahlNr'>" + nummer + "</div></div>";
                }
            }

            // Closes the bildauswahlContainer opened above.
            return html + "</div>";
        }

        /// <summary>
        /// Drag pictures onto the sections of a base picture. Frage.Fragentext holds
        /// {fragentext, baseImage, dropSections[{index, top, left, width, height}]}, each
        /// Antworttext {draggableImg, index, replaceImg}. A placement is sent as
        /// "antwortId#sectionIndex#antwortIndex" (right where both are equal), "-" clears all.
        /// </summary>
        private string GetImageSwipeHtml(FrageState frageState)
        {
            bool beantwortet = IsBeantwortet(frageState);
            // A missing Fragentext is parsed as an empty string rather than passed on as null.
            var config = ImageSwipeJSONParser.parseFrageJSON(frageState.Frage.Fragentext ?? string.Empty);
            // Each placement is an object array: index 0 the Antwort, index 1 the section it was
            // dropped on, index 2 the answer's index.
            var platziert = frageState.GegebeneAntworten.OfType<object[]>().ToList();

            string html = "<div class='imageSwipeContainer'><div class='imageSwipeBase'>" +
                          "<img src='" + GetBildSrc(config.baseImage, frageState.Frage.obj_id) + "' />";

            foreach (var section in config.dropSections)
            {
                // The latest placement on a section wins. If section 2 received two pictures, the
                // one placed later is shown.
                var eintrag = platziert.LastOrDefault(a => (int)a[1] == section.index);
                // Once graded, a placement is right when the section index equals the answer
                // index; before grading, a filled section is only marked as selected.
                string klasse = eintrag == null ? string.Empty : (beantwortet ? ((int)eintrag[1] == (int)eintrag[2] ? " true" : " false") : " selected");
                string inhalt = string.Empty;
                // If the placement's first entry is not an Antwort, the drop zone stays empty but
                // keeps its class.
                if (eintrag != null && eintrag[0] is Antwort antwort)
                {
                    var antwortConfig = ImageSwipeJSONParser.parseAntwortJSON(antwort.Antworttext ?? string.Empty);
                    // The replacement picture, when one is given, is shown on the drop zone
                    // instead of the dragged picture.
                    string bild = string.IsNullOrEmpty(antwortConfig.replaceImg) ? antwortConfig.draggableImg : antwortConfig.replaceImg;
                    // The picture is looked up under the answer first and then under the question.
                    inhalt = "<img antwortid='" + antwort.obj_id + "' src='" + GetBildSrc(bild, antwort.obj_id, frageState.Frage.obj_id) + "' />";
                }

                // Every section is rendered, filled or not. dropindex tells the script which
                // section was clicked.
                html += "<div class='imageSwipeDrop" + klasse + "' dropindex='" + section.index + "'" +
                        $" left='{section.left}' top='{section.top}' width='{section.width}' height='{section.height}'" +
                        $" style='left:{section.left}px;top:{section.top}px;width:{section.width}px;height:{section.height}px;'" +
                        (beantwortet ? string.Empty : " onclick='imageSwipe_dropClicked(this);'") + ">" + inhalt + "</div>";
            }
            html += "</div><div class='imageSwipePool'>";

            foreach (var antwort in frageState.Antworten)
            {
                // A placed picture stays in the pool, greyed, so it can be moved again.
                var antwortConfig = ImageSwipeJSONParser.parseAntwortJSON(antwort.Antworttext ?? string.Empty);
                // The comparison is by reference, because a[0] is typed as object.
                bool istPlatziert = platziert.Any(a => a[0] == antwort);
                // antwortindex gives the script the index that it sends along with a placement.
                html += "<img class='imageSwipeItem" + (istPlatziert ? " platziert" : string.Empty) + "' antwortid='" + antwort.obj_id + "' antwortindex='" + antwortConfig.index + "'" +
                        " src='" + GetBildSrc(antwortConfig.draggableImg, antwort.obj_id, frageState.Frage.obj_id) + "'" +
                        (beantwortet ? string.Empty : " onclick='imageSwipe_itemClicked(this);'") + " />";
            }
            html += "</div>";

            if (!beantwortet)
            {
                // The reset button exists only before grading.
                html += "<button class='zuruecksetzenButton' type='button' onclick='imageSwipe_reset(this);'>" + BueffelnHelper.Translate("Zuruecksetzen") + "</button>";
            }
            return html + "</div>";
        }

        /// <summary>
        /// Put the texts in order: the whole order is sent as "antwortId;antwortId;..." after each
        /// move; the first place must hold Zuordnung 1.
        /// </summary>
        private string GetTextSequenzHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            bool beantwortet = IsBeantwortet(frageState);
            // The order starts with the answers the learner has arranged, in that order.
            var reihenfolge = frageState.GegebeneAntworten.OfType<Antwort>().ToList();
            // Answers not yet placed follow in their original order. Given [C, A] and answers [A,
            // B, C], the list is [C, A, B].
            reihenfolge.AddRange(frageState.Antworten.Where(a => !reihenfolge.Contains(a)));

            string html = "<div class='textSequenzContainer'>";
            for (int i = 0; i != reihenfolge.Count; ++i)
            {
                var antwort = reihenfolge[i];
                // The place is looked up in GegebeneAntworten, not in reihenfolge. C at index 0 is
                // right when its Zuordnung is 1, and an answer the learner never placed gets place
                // 0.
                bool richtig = frageState.GegebeneAntworten.IndexOf(antwort) + 1 == antwort.Zuordnung;
                // After grading, the item's class reflects whether it is right and the move
                // buttons are left out; a wrong item shows its expected place in brackets.
                html += "<div class='textSequenzItem " + (beantwortet ? (richtig ? "true" : "false") : "noAnswer") + "' antwortid='" + antwort.obj_id + "'>" +
                            obj.GetVorlesenHtml(antwort) +
                            "<div class='textSequenzText'>" + ToHtml(frageState, antwort.Antworttext, antwort.obj_id) +
                                (beantwortet && !richtig ? " <span class='richtigePosition'>(" + antwort.Zuordnung + ")</span>" : string.Empty) +
                            "</div>" +
                            (beantwortet ? string.Empty :
                            "<div class='textSequenzButtons'>" +
                                "<button type='button' onclick='textSequenz_move(this, -1);'>&#9650;</button>" +
                                "<button type='button' onclick='textSequenz_move(this, 1);'>&#9660;</button>" +
                            "</div>") +
                        "</div>";
            }
            // Closes the textSequenzContainer.
            return html + "</div>";
        }

        /// <summary>
        /// Pick the right answers from a pool: tapping sends "add:antwortId" or
        /// "remove:antwortId".
        /// </summary>
        private string GetSwipePoolHtml(IFrageHtmlBase obj, FrageState frageState)
        {
            bool beantwortet = IsBeantwortet(frageState);
            // Distinct drops repeated entries of the same answer but keeps the order in which the
            // answers were chosen.
            var gewaehlt = frageState.GegebeneAntworten.OfType<Antwort>().Distinct().ToList();
            // The handler is left out once the question is graded, for both the chosen answers and
            // the pool.
            string onclick = beantwortet ? string.Empty : " onclick='swipePool_clicked(this);'";

            // One builder serves both lists, so chosen answers and pool answers have the same
            // markup and differ only in class.
            Func<Antwort, string, string> item = (antwort, klasse) =>
                "<div class='swipePoolItem " + klasse + "' antwortid='" + antwort.obj_id + "'" + onclick + ">" +
                    obj.GetVorlesenHtml(antwort) + ToHtml(frageState, antwort.Antworttext, antwort.obj_id) +
                "</div>";

            string html = "<div class='swipePoolContainer'><div class='swipePoolAuswahl'>";
            foreach (var antwort in gewaehlt)
            {
                // After grading, a chosen answer is marked "true" if it is correct and "false" if
                // not.
                html += item(antwort, beantwortet ? (antwort.IsKorrekt ? "true" : "false") : "selected");
            }
            html += "</div><div class='swipePoolPool'>";
            foreach (var antwort in frageState.Antworten.Where(a => !gewaehlt.Contains(a)))
            {
                // After grading, a correct answer left in the pool is framed as "trueBorder" to
                // show it was missed.
                html += item(antwort, beantwortet && antwort.IsKorrekt ? "trueBorder" : "noAnswer");
            }
            return html + "</div></div>";
        }

        /// <summary>
        /// Build the word from its letters: tapping a letter sends "add:X", the back key sends
        /// "remove" (takes off the last letter). The letters are those of the answer up to "//".
        /// </summary>
        private string GetSwipePoolLettersHtml(FrageState frageState)
        {
            bool beantwortet = IsBeantwortet(frageState);
            // Only the first answer is used. Without any answer the solution is empty, and so are
            // the pool and the word.
            string antwortText = frageState.Antworten.FirstOrDefault()?.Antworttext ?? string.Empty;
            int trenner = antwortText.IndexOf("//");
            // With the answer "ABC//x" the solution is "ABC". Without "//", the whole text is the
            // solution.
            string loesung = trenner != -1 ? antwortText.Substring(0, trenner) : antwortText;
            // The letters typed so far, in order; entries of other types are skipped.
            var gegeben = frageState.GegebeneAntworten.OfType<char>().ToList();

            // Shuffled the same way on every render of the question, so the pool does not jump.
            var random = new Random(frageState.Frage.obj_id?.Sum(c => c) ?? 0);
            // The seed is the sum of the character codes of obj_id, or 0 when obj_id is null.
            var pool = loesung.OrderBy(c => random.Next()).ToList();
            foreach (char c in gegeben)
            {
                // Each typed letter removes one matching letter from the pool, ignoring case. A
                // typed letter with no match removes nothing.
                int index = pool.FindIndex(a => char.ToUpperInvariant(a) == char.ToUpperInvariant(c));
                if (index >= 0)
                {
                    pool.RemoveAt(index);
                }
            }

            // Each letter is HTML-encoded before it goes into the letter attribute and the span
            // text.
            Func<char, string> letter = c => WebUtility.HtmlEncode(c.ToString());
            // The word's class comes from IsCorrect only after grading.
            string klasse = beantwortet ? (frageState.IsCorrect ? " true" : " false") : string.Empty;

            string html = "<div class='swipePoolLettersContainer'>" +
                          "<div class='swipePoolLettersWort" + klasse + "'>" +
                          string.Concat(gegeben.Select(c => "<span class='swipePoolLetter' letter='" + letter(c) + "'>" + letter(c) + "</span>")) +
                          "</div>";
            if (beantwortet)
            {
                if (!frageState.IsCorrect)
                {
                    // The solution is shown only when the word was wrong.
                    html += "<div class='swipePoolLettersLoesung'>" + WebUtility.HtmlEncode(loesung) + "</div>";
                }
            }
            else
            {
                // Before grading, the remaining letters and the back key are offered.
                html += "<div class='swipePoolLettersPool'>" +
                        string.Concat(pool.Select(c => "<span class='swipePoolLetter' letter='" + letter(c) + "' onclick='swipePoolLetters_add(this);'>" + letter(c) + "</span>")) +
                        "</div>" +
                        "<button class='swipePoolLettersRemove' type='button' onclick='swipePoolLetters_remove(this);'>&#9003;</button>";
            }
            // Closes the swipePoolLettersContainer.
            return html + "</div>";
        }

        #endregion

        //--------------------------------------------------------------------------------------------------------------
        #region Hilfsmethoden

        private bool IsBeantwortet(FrageState frageState)
        {
            // Only Geloest and Abgeschlossen count as graded. SelectResult and every other status
            // leave the question open.
            return frageState.AbfrageStatus == AbfrageStatus.Geloest || frageState.AbfrageStatus == AbfrageStatus.Abgeschlossen;
        }

        /// <summary>
        /// The question text; for ImageSwipe it is inside the JSON of Fragentext.
        /// </summary>
        private string GetFragentext(FrageState frageState)
        {
            if (frageState.Frage.Fragentyp == FragenTyp.ImageSwipe)
            {
                // A missing Fragentext is parsed as an empty string.
                return ImageSwipeJSONParser.parseFrageJSON(frageState.Frage.Fragentext ?? string.Empty).fragentext;
            }
            return frageState.Frage.Fragentext;
        }

        /// <summary>
        /// True for an image selection whose answers are areas of the question's picture.
        /// </summary>
        private bool HasBildbereiche(FrageState frageState)
        {
            // An empty answer list gives false. One answer that is not JSON with a positive width
            // turns the whole question into tiles.
            return (frageState.Frage.Fragentyp == FragenTyp.ImageSelection || frageState.Frage.Fragentyp == FragenTyp.MultiImageSelection) &&
                   frageState.Antworten.Count > 0 &&
                   frageState.Antworten.All(a => (a.Antworttext ?? string.Empty).TrimStart().StartsWith("{") && ImageSelectionJSONParser.parseAntwortJSON(a.Antworttext).Width > 0);
        }

        /// <summary>
        /// Null text is rendered as empty. Without objId, pictures are looked up under the Frage.
        /// </summary>
        private string ToHtml(FrageState frageState, string text, string objId = null)
        {
            // Answer pictures belong to the Antwort or to the Frage.
            return BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToHtml(text ?? string.Empty, objId ?? frageState.Frage.obj_id, null, true);
        }

        private string GetBildSrc(string filename, params string[] parentObjIds)
        {
            // Without a file name there is no lookup and the src is empty.
            if (string.IsNullOrEmpty(filename))
            {
                return string.Empty;
            }
            // Select runs lazily, so lookups stop at the first id that has the picture. With
            // (answer id, question id), the answer is tried first.
            var bild = parentObjIds.Select(id => BueffelnHelper.GetService<IBildAccess>().GetBild(id, filename)).FirstOrDefault(b => b != null);
            // The picture is embedded as a base64 data URI of its content type. If no id has the
            // picture, the src stays empty.
            return bild == null ? string.Empty : "data:" + bild.ContentType + ";base64," + Convert.ToBase64String(bild.Daten);
        }

        #endregion
    }
}

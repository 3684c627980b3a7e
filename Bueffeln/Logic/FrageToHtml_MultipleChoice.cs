/*
 * Renders a multiple-choice question card as HTML. Each answer becomes a table row with an
 * optional read-aloud cell, the answer text, and a checkbox cell drawn from PNG icons embedded as
 * base64 data URLs. The query status picks the renderer: open shows empty, clickable boxes; save
 * shows ticks on answers the user picked; any other status shows evaluation icons and hints
 * without click handlers. The icons are loaded once in the constructor and reused for every card
 * this instance renders. Subclasses can change the click attribute and the save view through the
 * virtual methods.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using System;

namespace Bueffeln.Logic
{
    public class FrageToHtml_MultipleChoice : FrageToHtml_Base, IFrageToHtml_MultipleChoice
    {
        /// <summary>
        /// Base64 text of the box, tick, correct and incorrect icons. They are kept as fields so
        /// each render only concatenates strings.
        /// </summary>
        protected string kaestchenIcon;
        protected string checkIcon;
        protected string correctAnswerIcon;
        protected string incorrectAnswerIcon;

        public FrageToHtml_MultipleChoice()
        {
            // Each image is turned into base64 text so it can be placed directly in a CSS
            // background-image data URL.
            kaestchenIcon = Convert.ToBase64String(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Frage.antwort_kaestchen.png").ToByteArray());
            checkIcon = Convert.ToBase64String(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Frage.antwort_kreuz.png").ToByteArray());
            correctAnswerIcon = Convert.ToBase64String(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Frage.antwort_richtig.png").ToByteArray());
            incorrectAnswerIcon = Convert.ToBase64String(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Frage.antwort_falsch.png").ToByteArray());
        }

        protected override KarteHtml FrageStateToKarteHtml(FrageState frageState)
        {
            KarteHtml karteHtml;
            if (frageState.AbfrageStatus == Dtos.Enums.AbfrageStatus.Open)
            {
                karteHtml = GetHtmlBody_Open(frageState);
            }
            else if (frageState.AbfrageStatus == Dtos.Enums.AbfrageStatus.Save)
            {
                karteHtml = GetHtmlBody_SaveUserInput(frageState);
            }
            else
            {
                karteHtml = GetHtmlBody_Resolved(frageState);
            }
            // The hidden field marks the posted form as belonging to a multiple-choice question.
            karteHtml.StateContent += "<input type='hidden' name='FrageTyp' value='multiplechoice'>";
            karteHtml.FrageContent = GetFrageDiv(frageState);
            karteHtml.ResolveButtonContent = GetResolveButton(frageState);
            karteHtml.HinweisContent = GetHinweisContent(frageState);
            return karteHtml;
        }

        private KarteHtml GetHtmlBody_Open(FrageState frageState)
        {
            KarteHtml karteHtml = new KarteHtml();
            string afterContent = "";
            bool dontAddHr = true;
            foreach (Antwort item in frageState.Antworten)
            {
                if (dontAddHr)
                {
                    dontAddHr = false;
                }
                else
                {
                    afterContent += "<hr/>";
                }
                string htmlTextToSpeech = GetHtmlTextToSpeech(item);
                // The text cell and the box cell carry the same click attribute, so a click on
                // either one reports the same answer obj_id.
                afterContent += "<table width='100%' style='table-layout:fixed;'><tr>" + htmlTextToSpeech
                    + "<td " + GetClickEventJsMethodName(item.obj_id) + ">";
                afterContent += GetAntwortTextDiv(frageState, item);
                afterContent += "</td><td width='50px' " + GetClickEventJsMethodName(item.obj_id) + ">";
                afterContent += "<div class='AntwortCheck'>";
                afterContent += "<div class='KaestchenImage' style='background-image:url(data:image/png;base64,"
                + kaestchenIcon + ");' >";
                // The tick starts hidden. Its element id is the answer's obj_id, the same value
                // passed to the click handler.
                afterContent += "<div class='CheckImage' id='" + item.obj_id + "' style='visibility:hidden"
                    + ";background-image:url(data:image/png;base64," + checkIcon + ");' />";
                afterContent += "</div>";
                afterContent += "</td></tr></table>";
            }

            karteHtml.AntwortContent = afterContent;
            return karteHtml;
        }
        private string GetAntwortTextDiv(FrageState frageState, Antwort item)
        {
            return "<div class='AntwortText' style='width:100%;display:inline-block;'>"
                                        + BueffelnHelper.GetService<IBbCodeConverter>().ToHtml(item.Antworttext, frageState.Frage.obj_id, item.obj_id, true) + "</div>";
        }

        /// <summary>
        /// Returns the whole onclick attribute, not just a function name. It is overridable so a
        /// subclass can route clicks to a different script function.
        /// </summary>
        protected virtual string GetClickEventJsMethodName(string obj_id)
        {
            return "onclick='javascript:multiplechoice_answerClicked(\"" + obj_id + "\");'";
        }

        protected virtual KarteHtml GetHtmlBody_SaveUserInput(FrageState frageState)
        {
            KarteHtml karteHtml = new KarteHtml();
            string afterContent = "";
            bool dontAddHr = true;
            foreach (Antwort item in frageState.Antworten)
            {
                if (dontAddHr)
                {
                    dontAddHr = false;
                }
                else
                {
                    afterContent += "<hr/>";
                }
                string htmlTextToSpeech = GetHtmlTextToSpeech(item);
                afterContent += "<table width='100%' style='table-layout:fixed;'><tr>" + htmlTextToSpeech
                    + "<td " + GetClickEventJsMethodName(item.obj_id) + ">";
                afterContent += GetAntwortTextDiv(frageState, item);
                afterContent += "</td><td width='50px' " + GetClickEventJsMethodName(item.obj_id) + ">";
                afterContent += "<div class='AntwortCheck'>";
                afterContent += "<div class='KaestchenImage' style='background-image:url(data:image/png;base64,"
                    + kaestchenIcon + ");' >";
                // Here the stored answers are compared with Antwort objects through Contains. A
                // tick is visible only for answers the user already chose.
                afterContent += "<div class='CheckImage' id='" + item.obj_id + "' style='visibility:"
                    + (frageState.GegebeneAntworten.Contains(item) ? "visible" : "hidden")
                    + ";background-image:url(data:image/png;base64," + checkIcon + ");' />";
                afterContent += "</div>";
                afterContent += "</td></tr></table>";
            }
            karteHtml.AntwortContent = afterContent;
            return karteHtml;
        }
        private KarteHtml GetHtmlBody_Resolved(FrageState frageState)
        {
            KarteHtml karteHtml = new KarteHtml();
            string afterContent = "";
            bool dontAddHr = true;
            foreach (Antwort item in frageState.Antworten)
            {
                if (dontAddHr)
                {
                    dontAddHr = false;
                }
                else
                {
                    afterContent += "<hr/>";
                }
                string htmlTextToSpeech = GetHtmlTextToSpeech(item);
                // Resolved rows have no click attribute, so the evaluated card cannot be toggled.
                // The right padding leaves space beside the hint.
                afterContent += "<table width='100%' style='min-height:50px;table-layout:fixed;'><tr>" + htmlTextToSpeech + "<td style='padding-right:15px'>";
                afterContent += GetAntwortTextDiv(frageState, item);
                afterContent += GetAntwortHinweis(item, frageState);
                afterContent += "</td><td width='50px'>";
                afterContent += "<div class='AntwortCheck'>";
                afterContent += "<div class='KaestchenImage' style='background-image:url(data:image/png;base64,"
                    + kaestchenIcon + ");' >";
                // Four cases: a correct, chosen answer gets the correct icon with the tick nested
                // inside; a wrong, chosen answer gets the tick; a correct answer that was not
                // chosen gets only the correct icon; a wrong answer that was not chosen leaves the
                // box empty.
                if (item.IsKorrekt && frageState.GegebeneAntworten.Contains(item))
                {
                    afterContent += "<div class='CheckImage' id='" + item.obj_id + "' style='background-image:url(data:image/png;base64,"
                        + correctAnswerIcon + ");' >";
                    afterContent += "<div class='CheckImage' id='" + item.obj_id + "' style='background-image:url(data:image/png;base64,"
                        + checkIcon + ");' />";
                    afterContent += "</div>";
                }
                else if (!item.IsKorrekt && frageState.GegebeneAntworten.Contains(item))
                {
                    // The incorrect icon around the tick is added only when the
                    // FalscheAntwortHervorheben setting is on.
                    if (BueffelnHelper.GetSettings().FalscheAntwortHervorheben)
                    {
                        afterContent += "<div class='CheckImage' id='" + item.obj_id + "' style='background-image:url(data:image/png;base64,"
                            + incorrectAnswerIcon + ");' >";
                    }
                    afterContent += "<div class='CheckImage' id='" + item.obj_id + "' style='background-image:url(data:image/png;base64,"
                        + checkIcon + ");' />";
                    afterContent += "</div>";
                }
                else if (item.IsKorrekt)
                {
                    afterContent += "<div class='CheckImage' id='" + item.obj_id + "' style='background-image:url(data:image/png;base64,"
                        + correctAnswerIcon + ");' />";
                }

                afterContent += "</div>";
                afterContent += "</td></tr></table>";
            }

            karteHtml.AntwortContent = afterContent;
            return karteHtml;
        }

        private string GetHtmlTextToSpeech(Antwort antwort)
        {
            string htmlTextToSpeech = "";
            if (BueffelnHelper.GetSettings().VorlesefunktionEnabled)
            {
                htmlTextToSpeech = BueffelnHelper.GetService<IBbCodeConverter>().ToTextToSpeech(antwort.Antworttext);
                // The cell is added only when the conversion produces text, so answers with
                // nothing to read get no extra column.
                if (!string.IsNullOrEmpty(htmlTextToSpeech))
                {
                    htmlTextToSpeech = "<td style='width:35px;padding-left:4px;padding-top:5px;'>" + htmlTextToSpeech + "</td>";
                }
            }
            return htmlTextToSpeech;
        }

        protected string GetAntwortHinweis(Antwort item, FrageState frageState)
        {
            string hinweis = "";
            // A hint is shown only for answers the user picked that also have hint text.
            if (!string.IsNullOrEmpty(item.Hinweis) && frageState.GegebeneAntworten.Contains(item))
            {
                hinweis = "<div class='AntwortHinweis' style='width:100%;display:inline-block;'>"
                    + BueffelnHelper.GetService<IBbCodeConverter>().ToHtml(item.Hinweis, frageState.Frage.obj_id, item.obj_id, true) + "</div>";
            }
            return hinweis;
        }
    }
}

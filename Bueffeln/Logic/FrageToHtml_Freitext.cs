/*
 * Renders free-text questions, where the user types an answer and then judges it against the
 * stored answer. FrageStateToKarteHtml picks a body by AbfrageStatus. Offen shows an empty text
 * area, and GegebeneAntwortenSpeichern refills it with the saved input. Geloest shows both answers
 * with buttons to mark the answer right or wrong, and any other status shows both answers with the
 * normal resolve button. Every variant then gets the freitext type marker, the question div and
 * the hint content from the base class.
 */
using System;
using System.Linq;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    public class FrageToHtml_Freitext : FrageToHtml_Base, IFrageToHtml_Freitext
    {
        protected override KarteHtml FrageStateToKarteHtml(FrageState frageState)
        {
            KarteHtml karteHtml;

            if (frageState.AbfrageStatus == AbfrageStatus.Offen)
                karteHtml = GetHtmlBody_Open(frageState);
            else if (frageState.AbfrageStatus == AbfrageStatus.GegebeneAntwortenSpeichern)
                karteHtml = GetHtmlBody_SaveUserInput(frageState);
            else if (frageState.AbfrageStatus == AbfrageStatus.Geloest)
                karteHtml = GetHtmlBody_Resolved(frageState);
            else
                karteHtml = GetHtmlBody_Closed(frageState);
            
            // Appended after the body is built. The base GetKarteContent later adds the
            // open/closed state and the id inputs.
            karteHtml.StateContent += "<input type='hidden' name='FrageTyp' value='freitext'>";
            karteHtml.FrageContent = GetFrageDiv(frageState);
            karteHtml.HinweisContent = GetHinweisContent(frageState);
            return karteHtml;
        }

        private KarteHtml GetHtmlBody_Open(FrageState frageState)
        {
            return new KarteHtml()
            {
                ResolveButtonContent = GetResolveButton(frageState),
                AntwortContent = GetHtmlOpen()
            };
        }

        /// <summary>
        /// The first given answer is cast to string. With no given answers FirstOrDefault yields
        /// null, and the concatenation in GetHtmlOpen renders that as empty.
        /// </summary>
        private KarteHtml GetHtmlBody_SaveUserInput(FrageState frageState)
        {
            return new KarteHtml()
            {
                ResolveButtonContent = GetResolveButton(frageState),
                AntwortContent = GetHtmlOpen((string)frageState.GegebeneAntworten.FirstOrDefault())
            };
        }

        /// <summary>
        /// The default empty string gives a blank text area for a fresh question.
        /// </summary>
        private string GetHtmlOpen(string answerValue="")
        {
            string html = "<div class='AntwortText'>";
            html += "<div>" + BueffelnHelper.Translate("FreitextFrage_BitteAntwortEingeben") + " </div>";
            html += "<div><textarea class='FreitextInput'>"+answerValue+"</textarea></div>";
            html +="<div style='color: #6B6B6B;font-size: 15px;'>" + BueffelnHelper.Translate("FreitextFrage_BitteAntwortEingeben_Hinweis") + " </div>";
            html += "</div>";
            return html;
        }

        private KarteHtml GetHtmlBody_Resolved(FrageState frageState)
        {
            KarteHtml karteHtml = new KarteHtml();

            var colorRichtig = richtigColor.ToHexString();
            var colorFalsch = falschColor.ToHexString();

            // The self-assessment buttons pass richtigAction or falschAction to invokeCSCode, with
            // the question id followed by an underscore. Their labels are fixed German text rather
            // than translation keys.
            karteHtml.ResolveButtonContent =
                MakeSticky("<div class='richtigFalschButtonDiv'>" +
                           "<button class='richtigButton' type='button' style='background-color:" + colorRichtig + ";border-color:" + colorRichtig +
                           ";' onclick='javascript:invokeCSCode(\"richtigAction\",\"" + frageState.Frage.obj_id + "_\");'>Die Antwort war richtig</button>" +
                           "<button class='falschButton' type='button' style='background-color:" + colorFalsch + ";border-color:" + colorFalsch +
                           ";' onclick='javascript:invokeCSCode(\"falschAction\",\"" + frageState.Frage.obj_id + "_\");'>Die Antwort war falsch</button>" +
                           "</div>");

            string html = "<div class='AntwortText'>";
            html += GetAntwortAnzeige(frageState);
            html += "<div style='font-weight: bold;'>" + BueffelnHelper.Translate("FreitextFrage_BitteEntscheideSelbstObRichtig") + "</div>";
            html += "</div>";

            karteHtml.AntwortContent = html;

            return karteHtml;
        }

        /// <summary>
        /// Used for every status not handled above. Its resolve button carries the result colour
        /// and feedback text from the base logic.
        /// </summary>
        private KarteHtml GetHtmlBody_Closed(FrageState frageState)
        {
            KarteHtml karteHtml = new KarteHtml()
            {
                ResolveButtonContent = GetResolveButton(frageState)
            };
            string html = "<div class='AntwortText'>";
            html += GetAntwortAnzeige(frageState);
            html += "</div>";
            karteHtml.AntwortContent = html;

            return karteHtml;
        }

        private string GetAntwortAnzeige(FrageState frageState)
        {
            string html = "";

            // The user's answer is HTML-encoded, carriage returns are dropped and line feeds
            // become br tags. Example: "a<b\r\nc" becomes "a&lt;b<br />c". An empty or missing
            // answer shows three dashes.
            string answerToDisplay = (string)frageState.GegebeneAntworten.FirstOrDefault();
            if (String.IsNullOrEmpty(answerToDisplay))
                answerToDisplay = "---";
            answerToDisplay = System.Net.WebUtility.HtmlEncode(answerToDisplay).Replace("\r", "");
            answerToDisplay = answerToDisplay.Replace("\n", "<br />");
            html += "<div>" + BueffelnHelper.Translate("FreitextFrage_EigeneAntwort") + "</div>";
            html += "<div class='AntwortUserAusgabe'>" + answerToDisplay + "</div>";

            html += "<div>" + BueffelnHelper.Translate("FreitextFrage_RichtigeAntwort") + "</div>";
            html += "<div class='RichtigeAntwort'>";
            // Only the first stored answer is shown, converted from BB code, with reading support
            // when that setting is on. With no stored answer, an exception is reported in the
            // background and the block stays empty.
            if (frageState.Antworten.Count > 0)
            {
                string answerText = frageState.Antworten[0].Antworttext;

                string textToSpeechHtml = "";
                if (BueffelnHelper.GetSettings().VorlesefunktionEnabled)
                {
                    textToSpeechHtml = "<div>" + BueffelnHelper.GetService<IBbCodeConverter>().ToTextToSpeech(answerText) + "</div>";
                }

                html+= textToSpeechHtml+ BueffelnHelper.GetService<IBbCodeConverter>().ToHtml(answerText, frageState.Frage.obj_id, frageState.Antworten[0].obj_id, false, true);
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new Exception(this.GetType().Name + " - keine Antwort gefunden für Frage " + frageState.Frage.obj_id), "");
            }
            html += "</div>";

            return html;
        }
    }
}

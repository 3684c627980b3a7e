/*
 * Builds the HTML for free-text questions: a textarea for typing while the question is open, and
 * afterwards a locked copy of the user's text beside the model answer. Which markup appears
 * depends on AbfrageStatus. GetAntwortText supplies both the saved user text and the model answer.
 * The button overrides switch to self-assessment buttons once the user has to judge their own
 * answer.
 */
using Bueffeln.Interfaces;
using Bueffeln.Dtos.Gui;
using System.Linq;
using Bueffeln.Dtos.Enums;
using System.Collections.Generic;

namespace Bueffeln.Logic
{
    public class FrageHtmlFreitext : FrageHtmlBase, IFrageHtmlFreitext
    {
        public override string GetFrageStateHtml(FrageState frageState)
        {
            return base.GetFrageStateHtml(frageState) + "<input type='hidden' name='FrageTyp' value='freitext'>";
        }

        /// <summary>
        /// There are three layouts. An open or wrongly answered question gives an editable textarea
        /// prefilled with the saved text. A question the user judged correct gives a locked
        /// textarea and a neutral 'lernen' solution box. Every other status colours the textarea
        /// border and the solution box by IsCorrect.
        /// </summary>
        public override string GetAntwortHtml(FrageState frageState)
        {
            if (frageState.AbfrageStatus == AbfrageStatus.Frage_nichtBeantwortet || frageState.AbfrageStatus == AbfrageStatus.Frage_falschBeantwortet)
            {
                return "<textarea class='freitextAntwort noAnswer' placeholder='" + BueffelnHelper.Translate("FreitextFrage_BitteAntwortEingeben") + "' oninput='resizeTextarea(this)'>" + GetAntwortText(frageState, true) + "</textarea>";
            }
            else
            {
                if (frageState.AbfrageStatus == AbfrageStatus.Frage_vomUserAlsRichtigGewertet)
                {
                    return
                        "<textarea class='freitextAntwort freitextBeantwortet noAnswer' disabled>" + GetAntwortText(frageState, true) + "</textarea>" +
                        "<div style='height: 10px'></div>" +
                        "<div class='freitextLösung lernen'>" +
                            "<div class='freitextLösungHeader'>" + BueffelnHelper.Translate("FreitextFrage_RichtigeAntwort") + "</div>" +
                            "<div class='freitextLösungText'>" + GetAntwortText(frageState, false) + "</div>" +
                        "</div>";
                }
                else
                {
                    return
                        "<textarea class='freitextAntwort freitextBeantwortet " + (frageState.IsCorrect ? "trueBorder" : "falseBorder") + "' disabled>" + GetAntwortText(frageState, true) + "</textarea>" +
                        "<div style='height: 10px'></div>" +
                        "<div class='freitextLösung " + (frageState.IsCorrect ? "true" : "false") + "'>" +
                            "<div class='freitextLösungHeader'>" + BueffelnHelper.Translate("FreitextFrage_RichtigeAntwort") + "</div>" +
                            "<div class='freitextLösungText'>" + GetAntwortText(frageState, false) + "</div>" +
                        "</div>";
                }
            }
        }

        /// <summary>
        /// With saved=true this returns the first element of GegebeneAntworten, HTML-encoded; with
        /// saved=false it returns the first Antwort's BBCode rendered as HTML. Whitespace-only or
        /// empty text yields an empty string.
        /// </summary>
        protected string GetAntwortText(FrageState frageState, bool saved)
        {
            var antwortText = string.Empty;
            if (saved)
            {
                // Only the first given answer is used, and it is encoded because it goes straight
                // into the textarea content.
                antwortText = System.Net.WebUtility.HtmlEncode((frageState.GegebeneAntworten as List<object>).FirstOrDefault()?.ToString());
            }
            else
            {
                var antwort = frageState.Antworten.FirstOrDefault();
                antwortText = BueffelnHelper.GetService<IBbCodeConverter>(true)
                        .ConvertBBCodeToHtml(antwort?.Antworttext, antwort?.obj_id, null, true);
            }

            if (string.IsNullOrWhiteSpace(antwortText))
            {
                return string.Empty;
            }

            // Line breaks become numeric character references, so they stay intact inside the
            // markup; for example 'a\r\nb' becomes 'a&#13;&#10;b' after the first two
            // replacements.
            return antwortText
                .Replace("\r", "&#13;")
                .Replace("\n", "&#10;")
                .Replace("\r\n", "&#13;&#10;");
        }

        /// <summary>
        /// When the user must judge their own answer, this shows a right button and a wrong button
        /// that send 'resultSelected' with '&lt;obj_id&gt;_true' or '&lt;obj_id&gt;_false', for
        /// example '42_true'. All other states use the base buttons.
        /// </summary>
        public override string GetAntwortButtonsHtml(FrageState frageState)
        {
            if (frageState.AbfrageStatus == AbfrageStatus.Frage_vomUserAlsRichtigGewertet)
            {
                return
                    "<button class='frageRichtigButton true' onclick='javascript:invokeCSCode(\"resultSelected\",\"" + frageState.Frage.obj_id + "_true\");'>" + BueffelnHelper.Translate("Frage_RichtigBeantwortetButton") + "</button>" +
                    "<button class='frageFalschButton false' onclick='javascript:invokeCSCode(\"resultSelected\",\"" + frageState.Frage.obj_id + "_false\");'>" + BueffelnHelper.Translate("Frage_FalschBeantwortetButton") + "</button>";
            }

            return base.GetAntwortButtonsHtml(frageState);
        }

        /// <summary>
        /// Open or wrongly answered questions get the client-side selectResult() handler; other
        /// states fall back to the base action.
        /// </summary>
        public override string GetAntwortButtonJsAction(FrageState frageState)
        {
            if (frageState.AbfrageStatus == AbfrageStatus.Frage_nichtBeantwortet || frageState.AbfrageStatus == AbfrageStatus.Frage_falschBeantwortet)
            {
                return "onclick='javascript:selectResult();'";
            }

            return base.GetAntwortButtonJsAction(frageState);
        }
    }
}

/*
 * Renders a dropdown-type question card as HTML, where the converted answer text contains select
 * fields. The open view shows the fields with the translated choose prompt. The save view writes
 * each stored choice into its field by replacing that prompt text. Any other status replaces each
 * field with coloured evaluation text. Alternative correct options for one field are held in one
 * string joined by separatorRichtigeAntworten and shown as " / " in the wrong-answer view. Hints
 * come from the answer's selection records, matched by set and chosen text.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Bueffeln.Logic
{
    public class FrageToHtml_Select : FrageToHtml_Base, IFrageToHtml_Select
    {
        /// <summary>
        /// Separates alternative correct options in an entry's [1] element; for example, "Rom♣Roma"
        /// accepts either value.
        /// </summary>
        const char separatorRichtigeAntworten = '♣';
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
            // The hidden field marks the posted form as belonging to a select-type question.
            karteHtml.StateContent += "<input type='hidden' name='FrageTyp' value='select'>";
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
                string htmlTextToSpeech = "";
                if (BueffelnHelper.GetSettings().VorlesefunktionEnabled)
                {
                    htmlTextToSpeech = "<div style='padding-left: 6px;'>" + BueffelnHelper.GetService<IBbCodeConverter>().ToTextToSpeech(item.Antworttext) + "</div>";
                    // Nothing has been chosen yet, so every placeholder is replaced with the
                    // choose prompt.
                    htmlTextToSpeech = htmlTextToSpeech.Replace("{{SetAnswer}}", BueffelnHelper.Translate("AntwortAuswaehlen"));
                }
                afterContent += htmlTextToSpeech + "<div class='AntwortText'>" + BueffelnHelper.GetService<IBbCodeConverter>().ToHtml(item.Antworttext, frageState.Frage.obj_id, item.obj_id) + "</div>";
            }
            karteHtml.AntwortContent = afterContent;
            return karteHtml;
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
                string htmlTextToSpeech = "";
                if (BueffelnHelper.GetSettings().VorlesefunktionEnabled)
                {
                    htmlTextToSpeech = "<div style='padding-left: 6px;'>" + BueffelnHelper.GetService<IBbCodeConverter>().ToTextToSpeech(item.Antworttext) + "</div>";
                }
                string antwortText = BueffelnHelper.GetService<IBbCodeConverter>().ToHtml(item.Antworttext, frageState.Frage.obj_id, item.obj_id);
                int antwortStartIndex = 0;
                foreach (string[] gegebeneAntwort in frageState.GegebeneAntworten)
                {
                    // A field is cut from its "<input" through the end of the next "</select>";
                    // the +9 is the length of "</select>".
                    string antwortInput = antwortText.Substring(antwortText.IndexOf("<input", antwortStartIndex));
                    antwortInput = antwortInput.Substring(0, antwortInput.IndexOf("</select>") + 9);
                    // The start position moves just past two successive "<input" occurrences, so
                    // the next pass expects each field's markup to contain two input tags before
                    // the following field.
                    antwortStartIndex = antwortText.IndexOf("<input", antwortStartIndex) + 1;
                    antwortStartIndex = antwortText.IndexOf("<input", antwortStartIndex) + 1;

                    string[] tempAntwort = gegebeneAntwort;
                    // Only the prompt text inside this field's markup is swapped for the
                    // HTML-encoded choice in [0].
                    string replace = antwortInput.Replace(BueffelnHelper.Translate("AntwortAuswaehlen"), WebUtility.HtmlEncode(tempAntwort[0]));
                    antwortText = antwortText.Replace(antwortInput, replace);

                    // Each choice fills the next remaining spoken placeholder, in field order.
                    htmlTextToSpeech = htmlTextToSpeech.ReplaceFirst("{{SetAnswer}}", WebUtility.HtmlEncode(tempAntwort[0]));
                }
                afterContent += htmlTextToSpeech + "<div class='AntwortText'>" + antwortText + "</div>";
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
                string htmlTextToSpeech = "";
                if (BueffelnHelper.GetSettings().VorlesefunktionEnabled)
                {
                    htmlTextToSpeech = "<div style='padding-left: 6px;'>" + BueffelnHelper.GetService<IBbCodeConverter>().ToTextToSpeech(item.Antworttext) + "</div>";
                }

                Tuple<string, List<object>> htmlLoeschtYetAnswerSet = BueffelnHelper.GetService<IBbCodeConverter>().ToHtmlWithEmptyAnswerSet(item.Antworttext, frageState.Frage.obj_id, item.obj_id);
                string antwortText = htmlLoeschtYetAnswerSet.Item1;
                List<object> gegebeneAntworten = htmlLoeschtYetAnswerSet.Item2;
                // Stored choices are evaluated when present. Otherwise the converter's list is
                // used, so the expected options still appear.
                foreach (string[] gegebeneAntwort in frageState.GegebeneAntworten.Count > 0 ? frageState.GegebeneAntworten : gegebeneAntworten)
                {
                    int inputIndex = antwortText.IndexOf("<input");
                    string antwortInput = antwortText.Substring(inputIndex);
                    // This is the same cut as in the save view: from "<input" through the end of
                    // "</select>".
                    antwortInput = antwortInput.Substring(0, antwortInput.IndexOf("</select>") + 9);
                    string[] antwortGegeben = gegebeneAntwort;

                    // The hint is looked up per field from the option the user chose, not per
                    // answer.
                    string hinweis = GetAntwortHinweis(item, frageState, antwortGegeben);

                    // Example: [1] = "Rom♣Roma" and [0] = "Roma" split into ["Rom","Roma"], which
                    // contains "Roma", so the choice is marked correct.
                    string[] antworten = antwortGegeben[1].Split(separatorRichtigeAntworten);
                    string antwortInputReplace = "";
                    if (antworten.Contains(antwortGegeben[0]))
                    {
                        if (!string.IsNullOrEmpty(hinweis))
                        {
                            hinweis = " (" + hinweis + ")";
                        }
                        antwortInputReplace = "<font color='" + richtigColor.ToHexString() + "'>" + WebUtility.HtmlEncode(antwortGegeben[0]) + "</font>" + hinweis;
                        htmlTextToSpeech = htmlTextToSpeech.ReplaceFirst("{{SetAnswer}}", WebUtility.HtmlEncode(antwortGegeben[1]));
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(hinweis))
                        {
                            hinweis = " " + hinweis;
                        }
                        // A wrong choice is shown in falschColor, followed by the accepted options
                        // joined by " / " in richtigColor, for example "Rom / Roma".
                        antwortInputReplace = "<font color='" + falschColor.ToHexString() + "'>" + WebUtility.HtmlEncode(antwortGegeben[0])
                            + "</font> (<font color='" + richtigColor.ToHexString() + "'>" + WebUtility.HtmlEncode(antwortGegeben[1].Replace(separatorRichtigeAntworten.ToString(), " / ")) + "</font>" + hinweis + ")";
                        htmlTextToSpeech = htmlTextToSpeech.ReplaceFirst("{{SetAnswer}}", WebUtility.HtmlEncode(antwortGegeben[0]) + " (" + BueffelnHelper.Translate("RichtigeAntwortWaere") + " " + WebUtility.HtmlEncode(antwortGegeben[1]) + ")");
                    }
                    // Remove and Insert at the found index replace only this field's markup, so
                    // the next IndexOf finds the next unresolved field.
                    antwortText = antwortText.Remove(inputIndex, antwortInput.Length);
                    antwortText = antwortText.Insert(inputIndex, antwortInputReplace);
                }
                afterContent += htmlTextToSpeech + "<div class='AntwortText'>" + antwortText + "</div>";
            }
            karteHtml.AntwortContent = afterContent;
            return karteHtml;
        }

        /// <summary>
        /// Finds the answer's selection option whose AntwortSet text equals entry [2] and whose
        /// Text equals the chosen text [0], and returns its hint link. It returns empty when no
        /// option matches or the option has no hint, so entries here need at least three elements.
        /// </summary>
        protected string GetAntwortHinweis(Antwort item, FrageState frageState, string[] gegebeneAntwort)
        {
            string hinweis;
            AntwortAuswahl antwortAuswahl = BueffelnHelper.GetService<IAntwortAuswahlAccess>().GetAntwortAuswahl(item.obj_id)
                .FirstOrDefault(a => a.AntwortSet.ToString() == gegebeneAntwort[2] && a.Text == gegebeneAntwort[0]);
            hinweis = antwortAuswahl?.Hinweis ?? "";
            if (!string.IsNullOrEmpty(hinweis))
            {
                hinweis = BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().GetAntwortHinweisLink(antwortAuswahl.obj_id);
            }
            return hinweis;
        }
    }
}

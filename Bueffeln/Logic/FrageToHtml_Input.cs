/*
 * Renders a fill-in (text input) question card as HTML, choosing one of three renderers from the
 * question's query status. The open view shows the converted answer text unchanged. The save view
 * writes each stored user entry back into its input tag. Any other status replaces each input with
 * coloured correct or wrong text. Each renderer joins the answers with <hr/> and, when the
 * read-aloud setting is on, puts a text-to-speech block before each answer and fills its
 * {{SetAnswer}} placeholders in field order. The dispatcher then adds a hidden FrageTyp field and
 * the question, resolve-button and hint parts built by the base class.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using System;
using System.Collections.Generic;
using System.Net;

namespace Bueffeln.Logic
{
    public class FrageToHtml_Input : FrageToHtml_Base, IFrageToHtml_Input
    {
        protected override KarteHtml FrageStateToKarteHtml(FrageState frageState)
        {
            KarteHtml karteHtml;
            // Open and Save get their own views; every other status falls through to the evaluated
            // view.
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
            // The hidden field marks the posted form as belonging to an input-type question.
            karteHtml.StateContent += "<input type='hidden' name='FrageTyp' value='input'>";
            karteHtml.FrageContent = GetFrageDiv(frageState);
            karteHtml.ResolveButtonContent = GetResolveButton(frageState);
            karteHtml.HinweisContent = GetHinweisContent(frageState);
            return karteHtml;
        }

        private KarteHtml GetHtmlBody_Open(FrageState frageState)
        {
            KarteHtml karteHtml = new KarteHtml();
            string afterContent = "";
            // Only the first answer skips the separator, so n answers are joined by n-1 <hr/>
            // tags.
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
                    // No answer exists yet, so every {{SetAnswer}} placeholder, not just the
                    // first, is replaced with the translated prompt.
                    htmlTextToSpeech = htmlTextToSpeech.Replace("{{SetAnswer}}", BueffelnHelper.Translate("AntwortEingeben"));
                }
                afterContent += htmlTextToSpeech + "<div class='AntwortText'>" + BueffelnHelper.GetService<IBbCodeConverter>().ToHtml(item.Antworttext, frageState.Frage.obj_id, item.obj_id) + "</div>";
            }
            karteHtml.AntwortContent = afterContent;
            return karteHtml;
        }
        private KarteHtml GetHtmlBody_SaveUserInput(FrageState frageState)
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
                // searchFrom moves past each rewritten tag. The replacement itself starts with
                // "<input", so without this the next search would find the tag just written.
                int searchFrom = 0;
                // Each entry is a string array: [0] is the user's text and [1] goes into the
                // accept attribute. The n-th entry fills the n-th input, and the same list is
                // walked again from its start for every Antwort.
                foreach (string[] gegebeneAntwort in frageState.GegebeneAntworten)
                {
                    // Looks up the next "<input" after the tag written last, then cuts it off at
                    // its "/>", so each pass fills the following field.
                    int inputIndex = antwortText.IndexOf("<input", searchFrom);
                    // If there are more stored entries than input fields, the extra entries are
                    // ignored.
                    if (inputIndex < 0)
                    {
                        break;
                    }
                    string input = antwortText.Substring(inputIndex);
                    // The +2 keeps the "/>" in the cut. For example, "<input a='1'/>xy" has "/>"
                    // at index 12, so the cut is 14 characters, "<input a='1'/>".
                    input = input.Substring(0, input.IndexOf("/>") + 2);
                    string input_replace = "<input class='TextInput' type='text' value='"
                        + WebUtility.HtmlEncode(gegebeneAntwort[0]) + "' accept='" + WebUtility.HtmlEncode(gegebeneAntwort[1]) + "' />";
                    // Remove and Insert at the index change only this occurrence of the tag.
                    antwortText = antwortText.Remove(inputIndex, input.Length);
                    antwortText = antwortText.Insert(inputIndex, input_replace);
                    // Example: a tag found at index 10 and replaced by 60 characters makes the
                    // next search start at index 70.
                    searchFrom = inputIndex + input_replace.Length;

                    string antwortValue;
                    // An empty entry reads out the translated prompt instead of leaving the spoken
                    // text blank.
                    if (string.IsNullOrEmpty(gegebeneAntwort[0]))
                    {
                        antwortValue = BueffelnHelper.Translate("AntwortEingeben");
                    }
                    else
                    {
                        antwortValue = WebUtility.HtmlEncode(gegebeneAntwort[0]);
                    }
                    // ReplaceFirst fills only the next unfilled placeholder, so spoken answers
                    // follow the order of the fields.
                    htmlTextToSpeech = htmlTextToSpeech.ReplaceFirst("{{SetAnswer}}", antwortValue);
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
                // The converter returns the HTML together with a fallback answer list. That list
                // is used when the user gave no answers.
                Tuple<string, List<object>> htmlLoeschYetAnswerSet = BueffelnHelper.GetService<IBbCodeConverter>().ToHtmlWithEmptyAnswerSet(item.Antworttext, frageState.Frage.obj_id, item.obj_id);
                string antwortText = htmlLoeschYetAnswerSet.Item1;
                List<object> gegebeneAntworten = htmlLoeschYetAnswerSet.Item2;
                // Stored user answers are evaluated when present. Otherwise the converter's list
                // is used, so the expected answers still appear.
                foreach (string[] gegebeneAntwort in frageState.GegebeneAntworten.Count > 0 ? frageState.GegebeneAntworten : gegebeneAntworten)
                {
                    string antwortInput = "";
                    string antwortInputReplace = "";
                    string hinweis = "";

                    // The hint link is built from the Antwort's id, so every field of one answer
                    // gets the same link.
                    if (!string.IsNullOrEmpty(item.Hinweis))
                    {
                        hinweis = BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().GetAntwortHinweisLink(item.obj_id);
                    }

                    // No start index is needed here because each pass removes the found "<input"
                    // tag and inserts font markup, so the next search finds the next unresolved
                    // field.
                    int inputIndex = antwortText.IndexOf("<input");
                    if (inputIndex < 0)
                    {
                        break;
                    }
                    antwortInput = antwortText.Substring(inputIndex);
                    antwortInput = antwortInput.Substring(0, antwortInput.IndexOf("/>") + 2);
                    string[] antwortGegeben = gegebeneAntwort;
                    // An entry counts as correct only if it has exactly two elements and the given
                    // text equals the expected text, either directly or through EqualsAsDouble.
                    // Arrays of any other length go to the wrong-answer branch.
                    if (antwortGegeben.Length == 2 && (antwortGegeben[0] == antwortGegeben[1] || antwortGegeben[0].EqualsAsDouble(antwortGegeben[1])))
                    {
                        if (!string.IsNullOrEmpty(hinweis))
                        {
                            hinweis = " (" + hinweis + ")";
                        }
                        // For a correct answer, the expected text is shown in richtigColor, with
                        // the hint link in parentheses after it.
                        antwortInputReplace = "<font color='" + richtigColor.ToHexString() + "'>" + WebUtility.HtmlEncode(antwortGegeben[1]) + "</font>" + hinweis;
                        htmlTextToSpeech = htmlTextToSpeech.ReplaceFirst("{{SetAnswer}}", WebUtility.HtmlEncode(antwortGegeben[1]));
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(hinweis))
                        {
                            hinweis = " " + hinweis;
                        }
                        // For a wrong answer, the given text is shown in falschColor and the
                        // expected text in richtigColor inside parentheses, with the hint inside
                        // the same parentheses. For example, given "3" and expected "4" render as
                        // "3 (4 link)".
                        antwortInputReplace = "<font color='" + falschColor.ToHexString() + "'>" + WebUtility.HtmlEncode(antwortGegeben[0]) + "</font> (<font color='" + richtigColor.ToHexString() + "'>" + WebUtility.HtmlEncode(antwortGegeben[1]) + "</font>" + hinweis + ")";
                        htmlTextToSpeech = htmlTextToSpeech.ReplaceFirst("{{SetAnswer}}", WebUtility.HtmlEncode(antwortGegeben[0]) + " (" + BueffelnHelper.Translate("RichtigeAntwortWaere") + " " + WebUtility.HtmlEncode(antwortGegeben[1]) + ")");
                    }
                    antwortText = antwortText.Remove(inputIndex, antwortInput.Length);
                    antwortText = antwortText.Insert(inputIndex, antwortInputReplace);
                }
                afterContent += htmlTextToSpeech + "<div class='AntwortText'>" + antwortText + "</div>";
            }
            karteHtml.AntwortContent = afterContent;
            return karteHtml;
        }
    }
}

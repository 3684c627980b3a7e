/*
 * Renders gap-text questions whose single answer text contains 'select' BBCode tags. Each tag
 * value holds a choice-set number and the expected choice numbers, separated by ';'. The choices
 * are loaded into MoeglicheAntworten first, and then a callback for the current status replaces
 * every tag. Open questions get a dropdown of the set's choices; evaluated ones get the chosen
 * text coloured by correctness, with the expected text next to wrong answers.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Bueffeln.Logic
{
    public class FrageHtmlSelect : FrageHtmlBase, IFrageHtmlSelect
    {
        public override string GetFrageStateHtml(FrageState frageState)
        {
            return base.GetFrageStateHtml(frageState) + "<input type='hidden' name='FrageTyp' value='select'>";
        }

        public override string GetAntwortHtml(FrageState frageState)
        {
            // Exactly one Antwort is required; otherwise nothing is rendered.
            if (frageState.Antworten?.Count != 1)
            {
                return string.Empty;
            }

            // This is stored on the state before conversion because both callbacks read
            // MoeglicheAntworten when the converter invokes them.
            frageState.MoeglicheAntworten = BueffelnHelper.GetService<IAntwortAuswahlAccess>(true).GetAntwortAuswahl(frageState.Antworten[0].obj_id);

            var actions = new Dictionary<string, System.Func<Match, int, string>>();

            // One callback is chosen for the whole text: evaluated states show results, and all
            // other states show editable dropdowns.
            if (frageState.AbfrageStatus == AbfrageStatus.Frage_vomUserAlsRichtigGewertet ||
                frageState.AbfrageStatus == AbfrageStatus.Frage_vomUserAlsFalschGewertet)
            {
                // Auswertung der Frage -> Nur die gegebenen Antworten anzeigen.
                actions.Add("select",
                                (Match match, int matchCount) =>
                                {
                                    // Den gegebenen Wert auswerten
                                    string[] selectInfo = match.Groups["value"].Value.Split(';');
                                    // Saved entries are string arrays [set, expected, chosen Nr],
                                    // found by the tag's set and expected string.
                                    string[] gegebeneAntwort = (frageState.GegebeneAntworten as List<object>).Cast<string[]>().FirstOrDefault(x => x[0] == selectInfo[0] && x[1] == selectInfo[1]);
                                    // The answer is correct when the chosen Nr is one of the
                                    // '♣'-separated alternatives; for example, tag '3;2♣5' with
                                    // chosen '5' is correct.
                                    bool correct = selectInfo[1].Split('♣').Contains(gegebeneAntwort[2]);

                                    // Den anzuzeigenden Wert ermitteln.
                                    var antwortAuswahlen = frageState.MoeglicheAntworten.FindAll(x => x.AntwortSet.ToString() == selectInfo[0]);
                                    // The display text is the set's choice whose Nr equals the
                                    // chosen one; if none matches, the expected choice is shown
                                    // instead in a trueBorder box.
                                    string anzuzeigenderWert = antwortAuswahlen.FirstOrDefault(x => x.Nr.ToString() == gegebeneAntwort[2])?.Text;

                                    if (string.IsNullOrEmpty(anzuzeigenderWert))
                                    {
                                        // wenn ein select ohne eingabe gelassen wurde dann wird einfach die richtige Antwort angezeigt.
                                        return "<div class='dropdown-solution trueBorder'>" + antwortAuswahlen.FirstOrDefault(x => selectInfo[1].Split('♣').Contains(x.Nr.ToString()))?.Text + "</div>";
                                    }
                                    else
                                    {
                                        // The expected text is looked up by matching Nr against
                                        // the '♣' alternatives of the expected string.
                                        return "<div class='dropdown-resolveBox " + (correct ? "true" : "false") + "'>" + (string.IsNullOrEmpty(anzuzeigenderWert) ? BueffelnHelper.Translate("AntwortAuswaehlen") : anzuzeigenderWert) + "</div>" +
                                               (correct ? string.Empty : "<div class='dropdown-rightSolution'>(" + antwortAuswahlen.FirstOrDefault(x => selectInfo[1].Split('♣').Contains(x.Nr.ToString()))?.Text + ")</div>");
                                    }
                                }
                            );
            }
            else
            {
                actions.Add("select",
                            (Match match, int matchIndex) =>
                            {
                                // For example, '3;2♣5' gives set '3' and expected '2♣5', and only
                                // choices from set 3 are listed.
                                string[] selectInfo = match.Groups["value"].Value.Split(';');
                                var antwortAuswahlen = frageState.MoeglicheAntworten.FindAll(x => x.AntwortSet.ToString() == selectInfo[0]);

                                string dropdownItems = string.Empty;
                                // Each item carries its Nr and antwort_id. Spacers go only between
                                // items, so three choices get two spacers.
                                for (int i = 0; i != antwortAuswahlen.Count; ++i)
                                {
                                    // Vorschlagsliste für einen Lücketext
                                    dropdownItems +=
                                        "<div class='dropdown-item' " +
                                              "aswerid='" + antwortAuswahlen[i].Nr.ToString() + "' " +
                                              "value='" + antwortAuswahlen[i].antwort_id + "'>" + antwortAuswahlen[i].Text + "</div>" +
                                        ((i < antwortAuswahlen.Count -1) ? "<div class='dropdown-itemSpacer'></div>" : string.Empty);
                                }

                                // The setid and correct attributes keep the tag's set and expected
                                // string on the dropdown, and the selected text starts with the
                                // translated prompt.
                                return "<div class='dropdown' " +
                                         "setid='" + selectInfo[0] + "' " +
                                         "correct='" + selectInfo[1] + "' " +
                                         "onclick='dropboxClick(event)'>" +
                                            "<div class='dropdown-selected'>" +
                                                "<div class='dropdown-itemSelected'>" + BueffelnHelper.Translate("AntwortAuswaehlen") + "</div>" +
                                                "<div class='dropdown-arrow'></div>" +
                                            "</div>" +
                                            "<div class='dropdown-itemContainer'>" + dropdownItems + "</div>" +
                                    "</div>";
                            }
                        );
            }


            // The converter replaces each 'select' tag using whichever callback was registered
            // above.
            return "<div class='lueckentextContainer'>" + BueffelnHelper.GetService<IBbCodeConverter>(true).ConvertBBCodeToHtml(frageState.Antworten[0].Antworttext, frageState.Antworten[0].obj_id, actions, true) + "</div>";
        }
    }
}

/*
 * Renders fill-in questions whose single answer text contains 'inp' BBCode tags, turning each tag
 * into an input field. Each field shows the saved entry or a placeholder, and once the question is
 * evaluated it shows a coloured result with the expected value.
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
    public class FrageHtmlInput : FrageHtmlBase, IFrageHtmlInput
    {
        public override string GetFrageStateHtml(FrageState frageState)
        {
            return base.GetFrageStateHtml(frageState) + "<input type='hidden' name='FrageTyp' value='input'>";
        }

        public override string GetAntwortHtml(FrageState frageState)
        {
            // Only exactly one Antwort is supported; a null list or any other count renders
            // nothing.
            if (frageState.Antworten?.Count != 1)
            {
                return string.Empty;
            }

            // The converter calls this callback for each 'inp' tag with its match and index. Saved
            // answers are string arrays of [field index, entered text], matched by that index.
            var actions = new Dictionary<string, System.Func<Match, int, string>>()
            {
                {
                    "inp",
                    (Match match, int matchIndex) =>
                    {
                        var savedAntwort = (frageState.GegebeneAntworten as List<object>).Cast<string[]>().FirstOrDefault(x => x[0] == matchIndex.ToString());
                        if (savedAntwort != null && savedAntwort.Length >= 2)
                        {
                            // In the evaluated state the entry is compared case-insensitively with
                            // the tag's value; for example, expected 'Paris' with saved 'paris'
                            // counts as correct. A wrong entry is followed by the expected value
                            // in green.
                            if (frageState.AbfrageStatus == AbfrageStatus.Frage_vomUserAlsRichtigGewertet || frageState.AbfrageStatus == AbfrageStatus.Frage_vomUserAlsFalschGewertet)
                            {
                                bool correct = match.Groups["value"].Value.ToLower() == savedAntwort[1].ToLower();
                                return "<input disabled type='"+ (match.Groups["value"].Value.IsInt() ? "number": "text") + "' class='inputField "+(correct ? "true" : "false")+"' fieldid='"+ matchIndex.ToString() + "' value='"+ System.Net.WebUtility.HtmlEncode(savedAntwort[1]) + "'>"+(correct? string.Empty : "<span style='color: var(--green)'>&nbsp;("+match.Groups["value"].Value+")</span>") ;
                            }
                            else
                            {
                                return "<input type='" + (match.Groups["value"].Value.IsInt() ? "number" : "text") + "' class='inputField noAnswer' fieldid='" + matchIndex.ToString() + "' value='" + System.Net.WebUtility.HtmlEncode(savedAntwort[1]) + "'/>";
                            }
                        }

                        // With no saved entry the field is empty and shows a placeholder; its type
                        // is number when the expected value IsInt.
                        return "<input type='" + (match.Groups["value"].Value.IsInt() ? "number" : "text") + "' class='inputField noAnswer' fieldid='"+ matchIndex.ToString()+ "' placeholder='"+ BueffelnHelper.Translate("AntwortEingeben") + "' />";
                    }
                }
            };

            // Wraps the converted answer text, in which the callback has replaced every 'inp' tag.
            return "<div class='inputContainer'>" + BueffelnHelper.GetService<IBbCodeConverter>(true).ConvertBBCodeToHtml(frageState.Antworten[0].Antworttext, frageState.Antworten[0].obj_id, actions, true) + "</div>";
        }
    }
}

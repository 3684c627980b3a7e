/*
 * Renders a matching question, in which each answer row is assigned one value drawn from the
 * answers' own Zuordnung values. It overrides three members of the shared builder and keeps the
 * defaults for everything else. The question-state markup gains a hidden FrageTyp field. The
 * question text is converted from BBCode, and non-embedded images and videos are moved out of the
 * text into a numbered block below it. The answer block shows graded rows once the question is
 * answered and dropdown rows otherwise, with density-scaled spacers between rows from
 * GetAbstandshalter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;
using Xamarin.Essentials;

namespace Bueffeln.Logic
{
    public class FrageHtmlZuordnung : FrageHtmlBase, IFrageHtmlZuordnung 
    {
        //--------------------------------------------------------------------------------------------------------------
        public override string GetFrageStateHtml(FrageState frageState)
        {
            // The hidden field named FrageTyp with value zuordnung is appended after the base
            // markup, so a form reading the page can tell this question type apart.
            return base.GetFrageStateHtml(frageState) + "<input type='hidden' name='FrageTyp' value='zuordnung'>";
        }


        //--------------------------------------------------------------------------------------------------------------
        public override string GetFrageContainerHtml(FrageState frageState)
        {
            // Filled only as a side effect of handleReplaceImage while the question text is
            // converted, so it must be read after that conversion.
            string grafikContainerHtml = string.Empty;
            Dictionary<string, Func<Match, int, String>> bbCodeExtend = new Dictionary<string, Func<Match, int, String>>();
            Func<Match, int, String> handleReplaceImage = (match, matchIndex) =>
            {
                // Media whose BBCode attributes contain "embedded" stay inline: the converted HTML
                // is returned in place of the tag.
                if (match.Groups["bbCodeAtributes"].Value.Contains("embedded"))
                {
                    return BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToHtml(
                    match.Groups["alles"].Value,
                    frageState.Frage.obj_id,
                    null,
                    true);
                }

                // Any other media is collected separately with a watermark numbered from one, so
                // the match with index 0 shows "1" and index 2 shows "3"; the tag itself is then
                // replaced by an empty string in the text.
                grafikContainerHtml += "<div class='zuordnungImageBlock'>" +
                                        BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToHtml(
                                        match.Groups["alles"].Value,
                                        frageState.Frage.obj_id,
                                        null,
                                        true) +
                                        $"<div class='zuordnungImageWatermark'>{matchIndex + 1}</div></div>";

                return string.Empty;
            };
            // The same handler covers img, vid and lvid, so all three media tags are either
            // inlined or moved out by the same rule.
            bbCodeExtend.Add("img", handleReplaceImage);
            bbCodeExtend.Add("vid", handleReplaceImage);
            bbCodeExtend.Add("lvid", handleReplaceImage);

            // C# evaluates concatenation operands left to right, so the conversion runs and fills
            // grafikContainerHtml before the variable is read at the end of this expression.
            string textHtml =
            "<div class='frageDiv " + GetFrageContainerClass(frageState) + "'>" +
                "<div class='frageText'>" + 
                 BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToHtml(
                                        frageState.Frage.Fragentext,
                                        frageState.Frage.obj_id,
                                        bbCodeExtend,
                                        true) +
                "</div>" +
            "</div>"+
            "<div class='zuordnungImageContainer'>" + grafikContainerHtml + "</div>";

            return textHtml;
        }

        //--------------------------------------------------------------------------------------------------------------
        public override string GetAntwortHtml(FrageState frageState)
        {
            string html = "<div class='zuordnungAuswahlContainer'>";

            // Both answered states, Beantwortet and BeantwortetKorrigiert, render the graded view;
            // every other state renders selectable dropdowns.
            if (frageState.AbfrageStatus == AbfrageStatus.Beantwortet ||
               frageState.AbfrageStatus == AbfrageStatus.BeantwortetKorrigiert)
            {
                for (int i = 0; i != frageState.Antworten.Count; i++)
                {
                    // Each given answer is a string array whose first element is matched against
                    // the answer's Nr and whose third element holds the value that was chosen.
                    var found = frageState.GegebeneAntworten.Cast<string[]>()
                            .Where(x => x[0] == frageState.Antworten[i].Nr.ToString())
                            .FirstOrDefault();
                     
                    // Correctness is a plain string comparison, so the chosen value must equal
                    // Zuordnung.ToString() exactly.
                    bool isCorrect = frageState.Antworten[i].Zuordnung.ToString() == found[2];

                    if (isCorrect)
                    {
                        html += GetAbstandshalter(i);
                        html += $"<div class='zuordnungAuswahl true'>" + 
                                        $"<div class='zuordnungText'>{frageState.Antworten[i].Antworttext}</div>" + 
                                        $"<div class='zuordnungSelect'><div class='zuordnungSelectBox noAnswer'><div style='margin-top:8px'>{found[2]}</div></div></div>" +
                                "</div>";
                    
                    }
                    else
                    {
                        html += GetAbstandshalter(i);
                        // A wrong row shows the expected value next to the chosen one, and a
                        // chosen value that is blank or "undefined" is shown as "-".
                        html += $"<div class='zuordnungAuswahl {(isCorrect ? "true" : "false")}'>" + 
                                    $"<div class='zuordnungText'>{frageState.Antworten[i].Antworttext}</div>" + 
                                    "<div class='zuordnungSelect'>"+
                                        "<div class='zuordnungAntwort true'>" + 
                                        $"<div style='margin-top:8px'>{frageState.Antworten[i].Zuordnung.ToString()}</div>" +
                                    "</div>" +                                   
                                    $"<div class='zuordnungSelectBox'><div style='margin-top:8px'>{(string.IsNullOrWhiteSpace(found[2]) || found[2] == "undefined" ? "-" : found[2])}</div></div>" +
                                  "</div>" +
                                    "</div>";
                    }

                }
            }
            else
            {
                // The options offered in every dropdown are all answers' Zuordnung values in
                // answer order, so two answers with the same value produce two identical entries.
                string[] zuordnungen = frageState.Antworten.Select(x => x.Zuordnung.ToString()).ToArray();
                string zuordnungenKombi = string.Empty;

                for (int i = 0; i != zuordnungen.Count(); i++)
                {
                    // A spacer is added between items but not after the last one, so three options
                    // give two spacers.
                    zuordnungenKombi += "<div class='dropdown-item' aswerid='" + zuordnungen[i] + "'>" + zuordnungen[i] + "</div>"
                                                    + (i < zuordnungen.Count() - 1 ? "<div class='dropdown-itemSpacer'></div>" : string.Empty);
                }

                for (int i = 0; i != frageState.Antworten.Count; i++)
                {
                    html += GetAbstandshalter(i);
                    html +=
                        "<div class='zuordnungAuswahl'>" + 
                            GetVorlesenHtml(frageState.Antworten[i]) + 
                            $"<div class='zuordnungText'>{frageState.Antworten[i].Antworttext}</div>" +
                            $"<div class='dropdown' frageid='{frageState.Antworten[i].Nr}' correct='{frageState.Antworten[i].Zuordnung}' onclick='dropboxClick(event)'>" +
                                "<div class='dropdown-selected'>" +
                                    $"<div class='dropdown-itemSelected'>{BueffelnHelper.Translate("AntwortAuswaehlen")}</div>" +
                                    "<div class='dropdown-arrow'></div>" +
                                "</div>" +
                                $"<div class='dropdown-itemContainer'>{zuordnungenKombi}</div>" +
                            "</div>" +
                        "</div>";
                }
            }

            html += "</div>";
            return html;
        }

        //--------------------------------------------------------------------------------------------------------------
        protected string GetAbstandshalter(int index)
        {
            // The first row, and any index at or below zero, gets no spacer, so spacers appear
            // only between rows.
            if (index <= 0)
                return string.Empty;

            double density = DeviceDisplay.MainDisplayInfo.Density;
            // The spacer height scales with the display density, so a density of 2 gives 10.356.
            double height = 5.178 * density;
            // A fixed "." decimal separator keeps the CSS value valid under cultures that use a
            // comma, giving "10.356px" rather than "10,356px".
            return "<div style='height: " + height.ToString(new NumberFormatInfo() { NumberDecimalSeparator = "." }) + "px'></div>";
        }
    }
}

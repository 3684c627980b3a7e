/*
 * Renders multiple-choice answers as a column of clickable rows. Each row has its rendered text, a
 * read-aloud part and a checkbox whose cross image is embedded as a base64 data URL. The helper
 * methods all check AbfrageStatus: while the question is open they mark only the user's choices,
 * and once it has been judged right or wrong they lock the rows and colour chosen, missed and
 * other answers differently. Selections come from GegebeneAntworten, matched against the Antwort
 * objects themselves.
 */
using Bueffeln.Interfaces;
using Bueffeln.Dtos.Gui;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos.Enums;
using Xamarin.Essentials;

namespace Bueffeln.Logic
{
    public class FrageHtmlMultipleChoice : FrageHtmlBase, IFrageHtmlMultipleChoice
    {
        /// <summary>
        /// Base64 PNG data for the plain cross, read once in the constructor.
        /// </summary>
        protected string CheckedImage { get; set; } 
        /// <summary>
        /// Base64 PNG data for the green cross that marks correct answers the user did not choose.
        /// </summary>
        protected string CheckedRichtigImage { get; set; }

        public FrageHtmlMultipleChoice()
        {
            CheckedImage = System.Convert.ToBase64String(BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageFromConfig("Frage.antwort_kreuz.png").ToByteArray());
            CheckedRichtigImage = System.Convert.ToBase64String(BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageFromConfig("Frage.antwort_kreuz_green.png").ToByteArray());
        }

        public override string GetFrageStateHtml(FrageState frageState)
        {
            return base.GetFrageStateHtml(frageState) + "<input type='hidden' name='FrageTyp' value='multiplechoice'>";
        }

        public override string GetAntwortHtml(FrageState frageState)
        {
            string html = "<div class='antwortDiv'>";

            // One row is built per Antwort, and the checkbox div takes the answer's obj_id as its
            // id.
            for (int i = 0; i != frageState.Antworten.Count; ++i)
            {
                html +=
                    GetAbstandshalter(i) +
                    "<div class='antwortMultipleChoice " + GetAntwortClass(frageState, i) + "' " +
                        GetDisabled(frageState, i) +
                        " onclick='javascript:multiplechoice_answerClicked(event);'>" +

                            GetVorlesenHtml(frageState.Antworten[i]) +

                            "<div class='multipleChoiceAntwortText'>" +
                                BueffelnHelper.GetService<IBbCodeConverter>(true).ConvertBBCodeToHtml(frageState.Antworten[i].Antworttext, frageState.Antworten[i].obj_id, null, true) + 
                            "</div>" +
                            "<div class='multipleChoiceAntwortCheckbox'>" +
                                "<div class='multipleChoiceAntwortCheckboxImage' id='" + frageState.Antworten[i].obj_id + "' " + GetAntwortStatus(frageState, i) + "></div>" +
                            "</div>" +
                        "</div>";
            }

            html += "</div>";

            return html;
        }

        /// <summary>
        /// Adds a spacer before every row except the first. Its height is 5.178 times the display
        /// density, formatted with '.' so the CSS value does not depend on culture; a density of 2
        /// gives '10.356px'.
        /// </summary>
        protected string GetAbstandshalter(int index)
        {
            if (index > 0)
            {
                return "<div style='height: " + (5.178 * DeviceDisplay.MainDisplayInfo.Density).ToString(new System.Globalization.NumberFormatInfo() { NumberDecimalSeparator = "." }) + "px'></div>";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Rows are disabled only once the answer has been judged right or wrong.
        /// </summary>
        protected string GetDisabled(FrageState frageState, int index)
        {
            if (frageState.AbfrageStatus == AbfrageStatus.Frage_vomUserAlsRichtigGewertet ||
                frageState.AbfrageStatus == AbfrageStatus.Frage_vomUserAlsFalschGewertet)
            {
                return "disabled='true'";
            }
            else
            {
                return "disabled='false'";
            }
        }

        /// <summary>
        /// Returns the checkbox style. When evaluated, chosen answers show the cross, unchosen
        /// correct ones show the green cross, and the rest show nothing. While open, every checkbox
        /// carries the cross image, and only its visibility shows whether it is chosen.
        /// </summary>
        protected string GetAntwortStatus(FrageState frageState, int index)
        {
            if (frageState.AbfrageStatus == AbfrageStatus.Frage_vomUserAlsRichtigGewertet ||
                frageState.AbfrageStatus == AbfrageStatus.Frage_vomUserAlsFalschGewertet )
            {
                // Contains looks for this Antwort object in the given answers, so selections must
                // be stored as the same Antwort instances or as equal ones.
                if ((frageState.GegebeneAntworten as List<object>).Contains(frageState.Antworten[index]))
                {
                    return "style='visibility:visible; background-image:url(data:image/png;base64," + CheckedImage  + ");'";
                }else if(frageState.Antworten[index].IsKorrekt)
                {
                    return "style='visibility:visible; background-image:url(data:image/png;base64,"+ CheckedRichtigImage + ");'";
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                if ((frageState.GegebeneAntworten as List<object>).Contains(frageState.Antworten[index]))
                {
                    return "style='visibility:visible; background-image:url(data:image/png;base64," + CheckedImage + ");'";
                }
                else
                {
                    return "style='visibility:hidden; background-image:url(data:image/png;base64," + CheckedImage + ");'";
                }
            }
        }

        /// <summary>
        /// Row class when evaluated: chosen and wrong gives 'false', chosen and right gives 'true',
        /// and unchosen but correct gives 'trueBorder'. Unchosen wrong answers and every open
        /// question get 'noAnswer'.
        /// </summary>
        protected string GetAntwortClass(FrageState frageState, int index)
        {
            if (frageState.AbfrageStatus == AbfrageStatus.Frage_vomUserAlsRichtigGewertet ||
                frageState.AbfrageStatus == AbfrageStatus.Frage_vomUserAlsFalschGewertet)
            {
                if ((frageState.GegebeneAntworten as List<object>).Contains(frageState.Antworten[index]))
                {
                    if (frageState.Antworten[index].IsKorrekt == false)
                    {
                        return "false";
                    }
                    else
                    {
                        return "true";
                    }

                }
                else if (frageState.Antworten[index].IsKorrekt)
                {
                    return "trueBorder";
                }
            }

            return "noAnswer";
        }

    }
}

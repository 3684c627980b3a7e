/*
 * Renders answer-variation questions exactly as multiple choice does, only appending a hidden
 * FrageTyp field with value imageSelection.
 */
using Bueffeln.Interfaces;
using Bueffeln.Dtos.Gui;

namespace Bueffeln.Logic
{
    public class FrageHtmlAnswerVariation : FrageHtmlMultipleChoice, IFrageHtmlAnswerVariation
    {
        public override string GetFrageStateHtml(FrageState frageState)
        {
            return base.GetFrageStateHtml(frageState) + "<input type='hidden' name='FrageTyp' value='imageSelection'>";
        }
    }
}

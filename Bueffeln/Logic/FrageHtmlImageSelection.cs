/*
 * Renders image-selection questions with the base layout, only appending a hidden FrageTyp field
 * with value imageSelection.
 */
using Bueffeln.Interfaces;
using Bueffeln.Dtos.Gui;

namespace Bueffeln.Logic
{
    public class FrageHtmlImageSelection : FrageHtmlBase, IFrageHtmlImageSelection
    {
        public override string GetFrageStateHtml(FrageState frageState)
        {
            return base.GetFrageStateHtml(frageState) + "<input type='hidden' name='FrageTyp' value='imageSelection'>";
        }
    }
}

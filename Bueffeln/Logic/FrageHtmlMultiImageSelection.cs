/*
 * Renders multi-image-selection questions with the base layout, only appending a hidden FrageTyp
 * field with value multiImageSelection.
 */
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;

namespace Bueffeln.Logic
{
    public class FrageHtmlMultiImageSelection : FrageHtmlBase, IFrageHtmlMultiImageSelection
    {
        public override string GetFrageStateHtml(FrageState frageState)
        {
            return base.GetFrageStateHtml(frageState) + "<input type='hidden' name='FrageTyp' value='multiImageSelection'>";
        }
    }
}

/*
 * Renders image-swipe questions with the base layout, only appending a hidden FrageTyp field with
 * value imageSwipe.
 */
using Bueffeln.Interfaces;
using Bueffeln.Dtos.Gui;

namespace Bueffeln.Logic
{
    public class FrageHtmlImageSwipe : FrageHtmlBase, IFrageHtmlImageSwipe
    {
        public override string GetFrageStateHtml(FrageState frageState)
        {
            return base.GetFrageStateHtml(frageState) + "<input type='hidden' name='FrageTyp' value='imageSwipe'>";
        }
    }
}

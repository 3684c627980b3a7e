/*
 * Renders swipe-pool questions with the base layout, only appending a hidden FrageTyp field with
 * value swipePool.
 */
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;

namespace Bueffeln.Logic
{
    public class FrageHtmlSwipePool : FrageHtmlBase, IFrageHtmlSwipePool
    {
        public override string GetFrageStateHtml(FrageState frageState)
        {
            return base.GetFrageStateHtml(frageState) + "<input type='hidden' name='FrageTyp' value='swipePool'>";
        }
    }
}

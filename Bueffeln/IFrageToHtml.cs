/*
 * Declares turning a FrageState, its next and previous states and a web view height into an HTML
 * string, or one state into a KarteHtml.
 */
using Bueffeln.Dtos.Gui;

namespace Bueffeln
{
    public interface IFrageToHtml
    {
        string GetHtml(int webViewHeight, FrageState frageState, FrageState frageState_Next, FrageState frageState_Before);
        KarteHtml GetKarteContent(FrageState frageState);
    }
}

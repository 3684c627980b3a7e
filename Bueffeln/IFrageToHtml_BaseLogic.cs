/*
 * Declares helpers that each return an HTML fragment as a string, such as a header, footer,
 * buttons, links or a style, most of them built from a FrageState.
 */
using Bueffeln.Dtos;

namespace Bueffeln
{
    public interface IFrageToHtml_BaseLogic
    {
        string GetHtmlHeader(Dtos.Gui.FrageState frageState);
        /// <summary>
        /// Unlike the header, the footer also takes the web view height.
        /// </summary>
        string GetHtmlFooter(int webViewHeight, Dtos.Gui.FrageState frageState);
        string MakeSticky(string element);
        string GetResolveButton(Dtos.Gui.FrageState frageState);
        string GetHeaderline(Dtos.Gui.FrageState frageState);
        string GetBackgroundBueffelStyle();
        /// <summary>
        /// Turns a finished KarteHtml into a complete HTML string.
        /// </summary>
        string KarteHtmlToFullHtml(Dtos.Gui.KarteHtml karteHtml);
        string GetHinweisButton();
        string GetAntwortHinweisLink(string antwortId);
    }
}

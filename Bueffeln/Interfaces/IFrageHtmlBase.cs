/*
 * Builds the HTML page for one Frage from FrageState values. GetHtml takes the view height plus
 * the current, next and previous states, while the other members return single parts: header, CSS,
 * fonts, Ebene, Karte, Antwort, buttons, footer and JavaScript. Every member returns a string
 * except CreateKarteHtmlObject, which yields a KarteHtml that ConvertKarteToHtml takes back.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;

namespace Bueffeln.Interfaces
{
    public interface IFrageHtmlBase
    {
        string GetHtml(int webViewHeight, FrageState frageState, FrageState frageState_Next, FrageState frageState_Before);
        string GetSiteHeaderHtml();
        string GetCustomeCSS();
        string GetFontCss();
        string CreateEbeneHtml(FrageState frageState, int ebene);
        string ConvertKarteToHtml(FrageState frageState, KarteHtml karte);
        KarteHtml CreateKarteHtmlObject(FrageState frageState);
        string GetFrageStateHtml(FrageState frageState);
        string GetHeaderContainerHtml(FrageState frageState);
        string GetHeaderContainerClass(FrageState frageState);

        string GetFrageHeaderHtml(FrageState frageState);
        string GetMarkedHtml(FrageState frageState);

        string GetBookmarkHtml(FrageState frageState);

        string GetFrageContainerHtml(FrageState frageState);
        string GetFrageContainerClass(FrageState frageState);
        /// <summary>
        /// Overloaded: this one takes the whole FrageState, while the other takes a single Antwort.
        /// </summary>
        string GetVorlesenHtml(FrageState frageState);

        string GetAntwortHtml(FrageState frageState);
        string GetVorlesenHtml(Antwort antwort);

        string GetButtonsHtml(FrageState frageState);

        string GetFrageuebersichtButtonHtml(FrageState frageState);

        string GetAntwortButtonsHtml(FrageState frageState);
        string GetAntwortButtonJsAction(FrageState frageState);
        string GetPreviousFrageButtonHtml(FrageState frageState);
        string GetFrageHelpButtonHtml(FrageState frageState);
        string GetNextFrageButtonHtml(FrageState frageState);
        string GetHinweisButtonHtml(FrageState frageState);

        /// <summary>
        /// The footer and JavaScript builders take the same int webViewHeight as GetHtml, but no
        /// FrageState.
        /// </summary>
        string GetSiteFooterHtml(int webViewHeight);

        string LoadCustomeJavascript(int webViewHeight);
    }
}

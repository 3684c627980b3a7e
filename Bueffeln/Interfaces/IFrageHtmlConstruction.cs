/*
 * Mirrors IFrageHtmlBase member by member, except that each method takes an IFrageHtmlBase as its
 * first argument, obj. With this shape, an implementation can build one part while getting the
 * other parts through obj, so overrides on the passed object take effect.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;

namespace Bueffeln.Interfaces
{
    public interface IFrageHtmlConstruction
    {
        /// <summary>
        /// Example: an IFrageHtmlBase whose GetHtml(h, s, n, b) returns construction.GetHtml(this,
        /// h, s, n, b) routes every nested part call back through itself.
        /// </summary>
        string GetHtml(IFrageHtmlBase obj, int webViewHeight, FrageState frageState, FrageState frageState_Next, FrageState frageState_Before);
        string GetSiteHeaderHtml(IFrageHtmlBase obj);
        string GetCustomeCSS(IFrageHtmlBase obj);
        string GetFontCss(IFrageHtmlBase obj);
        string CreateEbeneHtml(IFrageHtmlBase obj, FrageState frageState, int ebene);
        string ConvertKarteToHtml(IFrageHtmlBase obj, FrageState frageState, KarteHtml karte);
        /// <summary>
        /// Returns a KarteHtml just like the counterpart in IFrageHtmlBase; ConvertKarteToHtml
        /// takes that object back together with obj and the FrageState.
        /// </summary>
        KarteHtml CreateKarteHtmlObject(IFrageHtmlBase obj, FrageState frageState);
        string GetFrageStateHtml(IFrageHtmlBase obj, FrageState frageState);
        string GetHeaderContainerHtml(IFrageHtmlBase obj, FrageState frageState);
        string GetHeaderContainerClass(IFrageHtmlBase obj, FrageState frageState);

        string GetFrageHeaderHtml(IFrageHtmlBase obj, FrageState frageState);
        string GetMarkedHtml(IFrageHtmlBase obj, FrageState frageState);

        string GetBookmarkHtml(IFrageHtmlBase obj, FrageState frageState);

        string GetFrageContainerHtml(IFrageHtmlBase obj, FrageState frageState);
        string GetFrageContainerClass(IFrageHtmlBase obj, FrageState frageState);
        string GetVorlesenHtml(IFrageHtmlBase obj, FrageState frageState);

        string GetAntwortHtml(IFrageHtmlBase obj, FrageState frageState);
        /// <summary>
        /// Same overload pair as in IFrageHtmlBase: one takes a FrageState, the other a single
        /// Antwort.
        /// </summary>
        string GetVorlesenHtml(IFrageHtmlBase obj, Antwort antwort);

        string GetButtonsHtml(IFrageHtmlBase obj, FrageState frageState);

        string GetFrageuebersichtButtonHtml(IFrageHtmlBase obj, FrageState frageState);

        string GetAntwortButtonsHtml(IFrageHtmlBase obj, FrageState frageState);
        string GetAntwortButtonJsAction(IFrageHtmlBase obj, FrageState frageState);
        string GetPreviousFrageButtonHtml(IFrageHtmlBase obj, FrageState frageState);
        string GetFrageHelpButtonHtml(IFrageHtmlBase obj, FrageState frageState);
        string GetNextFrageButtonHtml(IFrageHtmlBase obj, FrageState frageState);
        string GetHinweisButtonHtml(IFrageHtmlBase obj, FrageState frageState);

        /// <summary>
        /// The footer and JavaScript builders take obj and the height but no FrageState.
        /// </summary>
        string GetSiteFooterHtml(IFrageHtmlBase obj, int webViewHeight);

        string LoadCustomeJavascript(IFrageHtmlBase obj, int webViewHeight);
    }
}

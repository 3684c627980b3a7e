/*
 * Declares the life of a FrageState: loading by object id, saving user input, resolving it, with
 * score writing on by default, auto-setting an answer, selecting a result, closing, and producing
 * card or page HTML.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;

namespace Bueffeln
{
    public interface IFrageStateHandler
    {
        FrageState Load(string frageObjId);

        void SaveUserInput(FrageState frageState, string resolveParams);

        /// <summary>
        /// writeToScores defaults to true, so scores are written unless the caller passes false.
        /// </summary>
        void Resolve(FrageState frageState, string resolveParams, bool writeToScores = true);

        void ResolveSavedInput(FrageState frageState, bool writeToScores = true);

        void AutoSetAnswerAndResolve(FrageState frageState, bool correct);

        void SelectResult(FrageState frageState);

        void Close(FrageState frageState);

        /// <summary>
        /// Takes the current state with its next and previous states and the web view height.
        /// </summary>
        string LoadHtml(int webViewHeight, FrageState frageState, FrageState frageState_Next, FrageState frageState_Before);

        /// <summary>
        /// Returns the card as a KarteHtml object instead of a string.
        /// </summary>
        KarteHtml GetFrageKarte(FrageState frageState);

        /// <summary>
        /// The card of one state as page HTML; empty for a missing state.
        /// </summary>
        string LoadKarteHtmlForInit(FrageState frageState);
    }
}

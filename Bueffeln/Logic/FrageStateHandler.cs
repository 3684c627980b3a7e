/*
 * Turns a question id into a FrageState holding the question, its answers, its chapter number and
 * a header line. Every later step for that question works on this one state object. User input,
 * checking, automatic answers and rendering are each routed to a per-type service fetched from
 * BueffelnHelper.GetService. SaveUserInput, SelectResult and Close move the state through
 * AbfrageStatus values, and SaveUserInput stops taking input once the status is Answered or
 * Closed. Callers are expected to Load first, then save or resolve input, then render the page or
 * card from the same state.
 */
namespace Bueffeln.Logic
{
    using System;
    using System.Linq;
    using Bueffeln.Dtos.Database;
    using Bueffeln.Dtos.Enums;
    using Bueffeln.Dtos.Gui;
    using Bueffeln.Interfaces;
    using Xamarin.Forms;

    /// <summary>
    /// Per-question-type hub: each public method switches on Frage.Fragentyp and forwards to the
    /// service registered for that type, so a new FragenTyp needs a case in every switch here.
    /// </summary>
    public class FrageStateHandler : IFrageStateHandler
    {
        /// <summary>
        /// Builds the FrageState for one question id; the returned state carries no AbfrageStatus
        /// set here, and a null from GetFrage would fail on the kapitel_id access.
        /// </summary>
        public FrageState Load(string frageObjId)
        {
            // Services are fetched on every call rather than held in fields, so whatever
            // BueffelnHelper has registered at call time is used.
            var frageService = BueffelnHelper.GetService<IFrageAccess>();
            var frage = frageService.GetFrage(frageObjId);

            // The chapter service is fetched even when the question has no chapter id and the
            // lookup below is skipped.
            var kapitelService = BueffelnHelper.GetService<IKapitelAccess>();

            // Chapter number stays 0 when the question has no chapter id or the chapter lookup
            // returns null.
            var kapitelNr = 0;
            if (!string.IsNullOrEmpty(frage.kapitel_id))
            {
                kapitelNr = kapitelService.GetKapitel(frage.kapitel_id)?.Nr ?? 0;
            }

            var antwortenService = BueffelnHelper.GetService<IAntwortAccess>();
            // The answers are loaded from the question object itself, not from the id, so they
            // belong to the exact Frage instance placed into the state.
            var antworten = antwortenService.LoadAntworten(frage);

            // Answers are sorted by Nr only when the settings ask to keep the order; otherwise
            // they stay in whatever order LoadAntworten returned.
            if (BueffelnHelper.GetDbSettings().AntwortReihenfolgeBeibehalten)
            {
                // OrderBy is stable, so answers that share the same Nr keep their loaded order.
                // ToList materializes the sorted sequence back into a list before it is stored.
                // With Nr values 3, 1, 2 the stored order becomes 1, 2, 3.
                antworten = antworten.OrderBy(a => a.Nr).ToList();
            }
       

            // Only these four members are set here. AbfrageStatus, IsCorrect and HasUserInput keep
            // whatever FrageState gives them by default until SaveUserInput, Resolve or the status
            // methods change them.
            var frageState = new FrageState
            {
                Frage = frage,
                Antworten = antworten,
                KapitelNr = kapitelNr,
                FrageHeaderText = GetFrageHeaderText(frage)
            };

            return frageState;
        }

        /// <summary>
        /// Header is OrgId when set, else the translated "FrageNr" plus Nr; in exam mode it is
        /// wrapped with the exam position, e.g. Nr 3 [A-12].
        /// </summary>
        protected virtual string GetFrageHeaderText(Frage frage)
        {
            // Example: with OrgId "A-12" the header is "A-12". With an empty OrgId and Nr 3 it is
            // the translated "FrageNr", a space, and 3.
            var result = string.IsNullOrEmpty(frage.OrgId) ? BueffelnHelper.Translate("FrageNr") + " " + frage.Nr : frage.OrgId;

            // The mode is read from the question handler service on each call, so the same
            // question can get a different header after the mode changes.
            if (BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Pruefungsfragen)
            {
                var handler = BueffelnHelper.GetService<IPruefungsModusHandler>();
                // The position comes from the exam question list, matched by obj_id, not from the
                // question's own Nr.
                var frageKey = handler.GetPruefungsfragen().FirstOrDefault(a => a.obj_id == frage.obj_id);


                // A question not in the current exam list keeps the plain header even in exam
                // mode.
                if (frageKey == null)
                    return result;

                // Example: the exam list holds this question as entry 5, and its own header is the
                // translated "FrageNr" followed by 3. The result is the translated "Nr", then 5,
                // then that header in square brackets.
                return $"{BueffelnHelper.Translate("Nr")} {frageKey.Nr} [{result}]";
            }

            return result;
        }

        /// <summary>
        /// Sets the status with no guard, so it also replaces Answered or Closed.
        /// </summary>
        public void SelectResult(FrageState frageState)
        {
            frageState.AbfrageStatus = AbfrageStatus.Selected;
        }

        public void Close(FrageState frageState)
        {
            // After Close, SaveUserInput ignores further input for this state. Resolve and
            // ResolveSavedInput do not look at the status.
            frageState.AbfrageStatus = AbfrageStatus.Closed;
        }

        /// <summary>
        /// Stores the user's raw input through the type's resolver and marks the state Unfinished
        /// so it can still be changed.
        /// </summary>
        public void SaveUserInput(FrageState frageState, string resolveParams)
        {
            // Once answered or closed, further input is ignored so a resolved result cannot be
            // overwritten.
            if (frageState.AbfrageStatus == AbfrageStatus.Answered || frageState.AbfrageStatus == AbfrageStatus.Closed)
                return;

            // Unfinished is set before the per-type resolver runs, even if the resolver stores
            // nothing. For ImageSelection, input whose first part is "false" leaves the stored
            // answers untouched but still marks the state Unfinished.
            frageState.AbfrageStatus = AbfrageStatus.Unfinished;

            // Types without a case here leave the status at Unfinished and store nothing.
            switch (frageState.Frage.Fragentyp)
            {
                case FragenTyp.MultipleChoice:
                    BueffelnHelper.GetService<IFrageStateResolver_MultipleChoice>().SaveUserInputToFrageState(frageState, resolveParams);
                    break;
                case FragenTyp.Freitext:
                    BueffelnHelper.GetService<IFrageStateResolver_Freitext>().SaveUserInputToFrageState(frageState, resolveParams);
                    break;
                case FragenTyp.Input:
                    BueffelnHelper.GetService<IFrageStateResolver_Input>().SaveUserInputToFrageState(frageState, resolveParams);
                    break;
                case FragenTyp.Select:
                    BueffelnHelper.GetService<IFrageStateResolver_Select>().SaveUserInputToFrageState(frageState, resolveParams);
                    break;
                case FragenTyp.Zuordnung:
                    BueffelnHelper.GetService<IFrageStateResolver_Zuordnung>().SaveUserInputToFrageState(frageState, resolveParams);
                    break;
                case FragenTyp.ImageSwipe:
                    BueffelnHelper.GetService<IFrageStateResolver_ImageSwipe>().SaveUserInputToFrageState(frageState, resolveParams);
                    break;
                case FragenTyp.AnswerVariation:
                    BueffelnHelper.GetService<IFrageStateResolver_AnswerVariation>().SaveUserInputToFrageState(frageState, resolveParams);
                    break;
                // For ImageSelection, resolveParams is split on '|' and the second part is matched
                // against the obj_id of each loaded answer. When the first part is "true", the
                // stored given answers are replaced by that single match and HasUserInput is set.
                case FragenTyp.ImageSelection:
                    BueffelnHelper.GetService<IFrageStateResolver_ImageSelection>().SaveUserInputToFrageState(frageState, resolveParams);
                    break;
                case FragenTyp.MultiImageSelection:
                    BueffelnHelper.GetService<IFrageStateResolver_MultiImageSelection>().SaveUserInputToFrageState(frageState, resolveParams);
                    break;
                case FragenTyp.TextSequenz:
                    BueffelnHelper.GetService<IFrageStateResolver_TextSequenz>().SaveUserInputToFrageState(frageState, resolveParams);
                    break;
                case FragenTyp.SwipePool:
                    BueffelnHelper.GetService<IFrageStateResolver_SwipePool>().SaveUserInputToFrageState(frageState, resolveParams);
                    break;
                case FragenTyp.SwipePoolLetters:
                    BueffelnHelper.GetService<IFrageStateResolver_SwipePoolLetters>().SaveUserInputToFrageState(frageState, resolveParams);
                    break;
            }
        }

        /// <summary>
        /// Stores and checks the given input in one call; writeToScores decides whether the result
        /// counts towards the stored scores.
        /// </summary>
        public void Resolve(FrageState frageState, string resolveParams, bool writeToScores = true)
        {
            // There is no default here, so an unlisted type is neither stored nor checked. The
            // Answered/Closed guard of SaveUserInput is also not applied, because each resolver
            // stores the input itself before checking.
            switch (frageState.Frage.Fragentyp)
            {
                case FragenTyp.MultipleChoice:
                    BueffelnHelper.GetService<IFrageStateResolver_MultipleChoice>().Resolve(frageState, resolveParams, writeToScores);
                    break;
                case FragenTyp.Freitext:
                    BueffelnHelper.GetService<IFrageStateResolver_Freitext>().Resolve(frageState, resolveParams, writeToScores);
                    break;
                case FragenTyp.Input:
                    BueffelnHelper.GetService<IFrageStateResolver_Input>().Resolve(frageState, resolveParams, writeToScores);
                    break;
                case FragenTyp.Select:
                    BueffelnHelper.GetService<IFrageStateResolver_Select>().Resolve(frageState, resolveParams, writeToScores);
                    break;
                case FragenTyp.Zuordnung:
                    BueffelnHelper.GetService<IFrageStateResolver_Zuordnung>().Resolve(frageState, resolveParams, writeToScores);
                    break;
                case FragenTyp.ImageSwipe:
                    BueffelnHelper.GetService<IFrageStateResolver_ImageSwipe>().Resolve(frageState, resolveParams, writeToScores);
                    break;
                case FragenTyp.AnswerVariation:
                    BueffelnHelper.GetService<IFrageStateResolver_AnswerVariation>().Resolve(frageState, resolveParams, writeToScores);
                    break;
                // The ImageSelection resolver first runs its own SaveUserInputToFrageState with
                // these params. It then calls its parameterless Resolve overload, which sets
                // IsCorrect and passes the state and writeToScores to ResolveFrageState in its
                // base class.
                case FragenTyp.ImageSelection:
                    BueffelnHelper.GetService<IFrageStateResolver_ImageSelection>().Resolve(frageState, resolveParams, writeToScores);
                    break;
                case FragenTyp.MultiImageSelection:
                    BueffelnHelper.GetService<IFrageStateResolver_MultiImageSelection>().Resolve(frageState, resolveParams, writeToScores);
                    break;
                case FragenTyp.TextSequenz:
                    BueffelnHelper.GetService<IFrageStateResolver_TextSequenz>().Resolve(frageState, resolveParams, writeToScores);
                    break;
                case FragenTyp.SwipePool:
                    BueffelnHelper.GetService<IFrageStateResolver_SwipePool>().Resolve(frageState, resolveParams, writeToScores);
                    break;
                case FragenTyp.SwipePoolLetters:
                    BueffelnHelper.GetService<IFrageStateResolver_SwipePoolLetters>().Resolve(frageState, resolveParams, writeToScores);
                    break;
            }
        }

        /// <summary>
        /// Checks the input already saved on the state, without new parameters.
        /// </summary>
        public void ResolveSavedInput(FrageState frageState, bool writeToScores = true)
        {
            // This relies on input stored earlier through SaveUserInput; nothing new is parsed.
            // Types without a case are left unchecked.
            switch (frageState.Frage.Fragentyp)
            {
                case FragenTyp.MultipleChoice:
                    BueffelnHelper.GetService<IFrageStateResolver_MultipleChoice>().Resolve(frageState, writeToScores);
                    break;
                case FragenTyp.Freitext:
                    BueffelnHelper.GetService<IFrageStateResolver_Freitext>().Resolve(frageState, writeToScores);
                    break;
                case FragenTyp.Input:
                    BueffelnHelper.GetService<IFrageStateResolver_Input>().Resolve(frageState, writeToScores);
                    break;
                case FragenTyp.Select:
                    BueffelnHelper.GetService<IFrageStateResolver_Select>().Resolve(frageState, writeToScores);
                    break;
                case FragenTyp.Zuordnung:
                    BueffelnHelper.GetService<IFrageStateResolver_Zuordnung>().Resolve(frageState, writeToScores);
                    break;
                case FragenTyp.ImageSwipe:
                    BueffelnHelper.GetService<IFrageStateResolver_ImageSwipe>().Resolve(frageState, writeToScores);
                    break;
                case FragenTyp.AnswerVariation:
                    BueffelnHelper.GetService<IFrageStateResolver_AnswerVariation>().Resolve(frageState, writeToScores);
                    break;
                // For ImageSelection, the obj_ids of the given answers are compared with those of
                // the correct answers. With correct ids {a, b}, the given list [a] fails on count
                // (2 vs 1) and [a, c] fails because b is missing. Only exactly [a, b], in any
                // order, sets IsCorrect to true.
                case FragenTyp.ImageSelection:
                    BueffelnHelper.GetService<IFrageStateResolver_ImageSelection>().Resolve(frageState, writeToScores);
                    break;
                case FragenTyp.MultiImageSelection:
                    BueffelnHelper.GetService<IFrageStateResolver_MultiImageSelection>().Resolve(frageState, writeToScores);
                    break;
                case FragenTyp.TextSequenz:
                    BueffelnHelper.GetService<IFrageStateResolver_TextSequenz>().Resolve(frageState, writeToScores);
                    break;
                case FragenTyp.SwipePool:
                    BueffelnHelper.GetService<IFrageStateResolver_SwipePool>().Resolve(frageState, writeToScores);
                    break;
                case FragenTyp.SwipePoolLetters:
                    BueffelnHelper.GetService<IFrageStateResolver_SwipePoolLetters>().Resolve(frageState, writeToScores);
                    break;
            }
        }

        /// <summary>
        /// Fills in a correct or wrong answer for the question and resolves it, for use without
        /// user input.
        /// </summary>
        public void AutoSetAnswerAndResolve(FrageState frageState, bool correct)
        {
            // The flag chooses between a correct and a wrong answer, and each resolver also checks
            // the result. Types not listed are left unchanged.
            switch (frageState.Frage.Fragentyp)
            {
                case FragenTyp.MultipleChoice:
                    BueffelnHelper.GetService<IFrageStateResolver_MultipleChoice>().AutoSetAnswerAndResolve(frageState, correct);
                    break;
                case FragenTyp.Freitext:
                    BueffelnHelper.GetService<IFrageStateResolver_Freitext>().AutoSetAnswerAndResolve(frageState, correct);
                    break;
                case FragenTyp.Input:
                    BueffelnHelper.GetService<IFrageStateResolver_Input>().AutoSetAnswerAndResolve(frageState, correct);
                    break;
                case FragenTyp.Select:
                    BueffelnHelper.GetService<IFrageStateResolver_Select>().AutoSetAnswerAndResolve(frageState, correct);
                    break;
                case FragenTyp.Zuordnung:
                    BueffelnHelper.GetService<IFrageStateResolver_Zuordnung>().AutoSetAnswerAndResolve(frageState, correct);
                    break;
                case FragenTyp.ImageSwipe:
                    BueffelnHelper.GetService<IFrageStateResolver_ImageSwipe>().AutoSetAnswerAndResolve(frageState, correct);
                    break;
                case FragenTyp.AnswerVariation:
                    BueffelnHelper.GetService<IFrageStateResolver_AnswerVariation>().AutoSetAnswerAndResolve(frageState, correct);
                    break;
                // For ImageSelection with correct set to true, a state whose given answers start
                // empty receives every correct answer. The set comparison in its Resolve then
                // yields true. That call always passes true for writeToScores.
                case FragenTyp.ImageSelection:
                    BueffelnHelper.GetService<IFrageStateResolver_ImageSelection>().AutoSetAnswerAndResolve(frageState, correct);
                    break;
                case FragenTyp.MultiImageSelection:
                    BueffelnHelper.GetService<IFrageStateResolver_MultiImageSelection>().AutoSetAnswerAndResolve(frageState, correct);
                    break;
                case FragenTyp.TextSequenz:
                    BueffelnHelper.GetService<IFrageStateResolver_TextSequenz>().AutoSetAnswerAndResolve(frageState, correct);
                    break;
                case FragenTyp.SwipePool:
                    BueffelnHelper.GetService<IFrageStateResolver_SwipePool>().AutoSetAnswerAndResolve(frageState, correct);
                    break;
                case FragenTyp.SwipePoolLetters:
                    BueffelnHelper.GetService<IFrageStateResolver_SwipePoolLetters>().AutoSetAnswerAndResolve(frageState, correct);
                    break;
            }
        }

        /// <summary>
        /// Renders the question page; next and previous states are handed on to the type's HTML
        /// builder.
        /// </summary>
        public string LoadHtml(int webViewHeight, FrageState frageState, FrageState frageState_Next, FrageState frageState_Before)
        {
            // Missing state or question is reported in the background and yields an empty page
            // instead of throwing.
            if (frageState == null)
            {
                // Both null cases report in the background and return an empty string. The caller
                // gets an empty page instead of an exception, and the second argument passed with
                // the report is an empty string.
                ExceptionHandler.ReportBackgroundException(new Exception("DebugInfo: FrageStateHandler => LoadHtml => frageState is null"), "");
                return string.Empty;
            }
            if (frageState.Frage == null)
            {
                ExceptionHandler.ReportBackgroundException(new Exception("DebugInfo: FrageStateHandler => LoadHtml => frageState.Frage is null"), "");
                return string.Empty;
            }
            // Unlike the resolver switches above, this switch has a default, so every type
            // produces some HTML.
            switch (frageState.Frage.Fragentyp)
            {
                case FragenTyp.MultipleChoice:
                    // The neighbouring states are passed on without null checks, so a missing next
                    // or previous question reaches the builder as null.
                    return BueffelnHelper.GetService<IFrageHtmlMultipleChoice>().GetHtml(webViewHeight, frageState, frageState_Next, frageState_Before);
                case FragenTyp.Freitext:
                    return BueffelnHelper.GetService<IFrageHtmlFreitext>().GetHtml(webViewHeight, frageState, frageState_Next, frageState_Before);
                case FragenTyp.Input:
                    return BueffelnHelper.GetService<IFrageHtmlInput>().GetHtml(webViewHeight, frageState, frageState_Next, frageState_Before);
                case FragenTyp.Select:
                    return BueffelnHelper.GetService<IFrageHtmlSelect>().GetHtml(webViewHeight, frageState, frageState_Next, frageState_Before);
                case FragenTyp.Zuordnung:
                    return BueffelnHelper.GetService<IFrageHtmlZuordnung>().GetHtml(webViewHeight, frageState, frageState_Next, frageState_Before);
                case FragenTyp.ImageSwipe:
                    return BueffelnHelper.GetService<IFrageHtmlImageSwipe>().GetHtml(webViewHeight, frageState, frageState_Next, frageState_Before);
                case FragenTyp.AnswerVariation:
                    return BueffelnHelper.GetService<IFrageHtmlAnswerVariation>().GetHtml(webViewHeight, frageState, frageState_Next, frageState_Before);
                case FragenTyp.ImageSelection:
                    return BueffelnHelper.GetService<IFrageHtmlImageSelection>().GetHtml(webViewHeight, frageState, frageState_Next, frageState_Before);
                case FragenTyp.MultiImageSelection:
                    return BueffelnHelper.GetService<IFrageHtmlMultiImageSelection>().GetHtml(webViewHeight, frageState, frageState_Next, frageState_Before);
                case FragenTyp.TextSequenz:
                    return BueffelnHelper.GetService<IFrageHtmlTextSequenz>().GetHtml(webViewHeight, frageState, frageState_Next, frageState_Before);
                case FragenTyp.SwipePool:
                    return BueffelnHelper.GetService<IFrageHtmlSwipePool>().GetHtml(webViewHeight, frageState, frageState_Next, frageState_Before);
                case FragenTyp.SwipePoolLetters:
                    return BueffelnHelper.GetService<IFrageHtmlSwipePoolLetters>().GetHtml(webViewHeight, frageState, frageState_Next, frageState_Before);
                // Unknown types fall back to the free-text renderer.
                default:
                    return BueffelnHelper.GetService<IFrageHtmlFreitext>().GetHtml(webViewHeight, frageState, frageState_Next, frageState_Before);
            }
        }

        /// <summary>
        /// Builds the card object through GetFrageKarte and then wraps it into a full HTML page. A
        /// null state gives an empty string rather than an empty card page.
        /// </summary>
        public string LoadKarteHtmlForInit(FrageState frageState)
        {
            if (frageState == null)
                return string.Empty;
            // The order matters: the per-type builder first creates the card object, and only then
            // does the shared base logic turn it into complete HTML.
            return BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().KarteHtmlToFullHtml(GetFrageKarte(frageState));
        }

        /// <summary>
        /// A null state gives an empty card; a state with a null Frage is not checked here and
        /// would throw.
        /// </summary>
        public KarteHtml GetFrageKarte(FrageState frageState)
        {
            if (frageState == null)
                return new KarteHtml();

            // Cards use the same per-type HTML services as LoadHtml, through CreateKarteHtmlObject
            // instead of GetHtml. The page and the card for a question therefore come from the
            // same builder.
            switch (frageState.Frage.Fragentyp)
            {
                case FragenTyp.MultipleChoice:
                    return BueffelnHelper.GetService<IFrageHtmlMultipleChoice>().CreateKarteHtmlObject(frageState);
                case FragenTyp.Freitext:
                    return BueffelnHelper.GetService<IFrageHtmlFreitext>().CreateKarteHtmlObject(frageState);
                case FragenTyp.Input:
                    return BueffelnHelper.GetService<IFrageHtmlInput>().CreateKarteHtmlObject(frageState);
                case FragenTyp.Select:
                    return BueffelnHelper.GetService<IFrageHtmlSelect>().CreateKarteHtmlObject(frageState);
                case FragenTyp.Zuordnung:
                    return BueffelnHelper.GetService<IFrageHtmlZuordnung>().CreateKarteHtmlObject(frageState);
                case FragenTyp.ImageSwipe:
                    return BueffelnHelper.GetService<IFrageHtmlImageSwipe>().CreateKarteHtmlObject(frageState);
                case FragenTyp.AnswerVariation:
                    return BueffelnHelper.GetService<IFrageHtmlAnswerVariation>().CreateKarteHtmlObject(frageState);
                case FragenTyp.ImageSelection:
                    return BueffelnHelper.GetService<IFrageHtmlImageSelection>().CreateKarteHtmlObject(frageState);
                case FragenTyp.MultiImageSelection:
                    return BueffelnHelper.GetService<IFrageHtmlMultiImageSelection>().CreateKarteHtmlObject(frageState);
                case FragenTyp.TextSequenz:
                    return BueffelnHelper.GetService<IFrageHtmlTextSequenz>().CreateKarteHtmlObject(frageState);
                case FragenTyp.SwipePool:
                    return BueffelnHelper.GetService<IFrageHtmlSwipePool>().CreateKarteHtmlObject(frageState);
                case FragenTyp.SwipePoolLetters:
                    return BueffelnHelper.GetService<IFrageHtmlSwipePoolLetters>().CreateKarteHtmlObject(frageState);
                // Unknown types fall back to the free-text card.
                default:
                    return BueffelnHelper.GetService<IFrageHtmlFreitext>().CreateKarteHtmlObject(frageState);
            }
        }
    }
}

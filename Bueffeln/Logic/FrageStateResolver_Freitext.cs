/*
 * Handles free-text questions. SaveUserInputToFrageState keeps the typed text as the only given
 * answer. Resolve only marks the question answered and never judges the text. A score is recorded
 * only through AutoSetAnswerAndResolve, where the caller decides whether the answer is correct.
 */
namespace Bueffeln.Logic
{
    using System.Collections.Generic;
    using Bueffeln.Dtos.Database;
    using Bueffeln.Dtos.Enums;
    using Bueffeln.Dtos.Gui;
    using Bueffeln.Interfaces;

    public class FrageStateResolver_Freitext : FrageStateResolver_Base, IFrageStateResolver_Freitext
    {
        /// <summary>
        /// resolveParams and writeToScores are ignored here, so nothing is saved or scored.
        /// </summary>
        public void Resolve(FrageState frageState, string resolveParams, bool writeToScores = true)
        {
            this.Resolve(frageState, true);
        }

        /// <summary>
        /// Sets the status directly instead of calling ResolveFrageState, so IsCorrect is not
        /// consulted and no score is written.
        /// </summary>
        public void Resolve(FrageState frageState, bool writeToScores = true)
        {
            frageState.AbfrageStatus = AbfrageStatus.Answered;
        }

        public void SaveUserInputToFrageState(FrageState frageState, string resolveParams)
        {
            frageState.UserInput = resolveParams;
            // Earlier answers are always replaced. A null or empty input leaves the list empty and
            // HasUserInput false.
            frageState.GegebeneAntworten = new List<object>();
            frageState.HasUserInput = !string.IsNullOrEmpty(resolveParams);

            if (frageState.HasUserInput)
            {
                (frageState.GegebeneAntworten as List<object>).Add(resolveParams);
            }
        }

        public void AutoSetAnswerAndResolve(FrageState frageState, bool correct)
        {
            // Correctness comes from the caller, and ResolveFrageState writes the score.
            frageState.IsCorrect = correct;

            this.ResolveFrageState(frageState);
        }
    }
}

using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using System.Collections.Generic;
using System.Linq;


namespace Bueffeln.Logic
{
    /// <summary>
    /// Logic to resolve the entered user input in the <see cref="FrageState"/>
    /// of question of type Typ.MultipleChoice.
    /// </summary>
    public class FrageStateResolver_MultipleChoice : FrageStateResolver_Base, IFrageStateResolver_MultipleChoice
    {
        /// <summary>
        /// String divided by
        /// '&lt;answerid&gt;;'.
        /// </summary>
        /// <param name="frageState">The FrageState to update.</param>
        /// <param name="resolveParams">String with user input.</param>
        public void SaveUserInputToFrageState(FrageState frageState, string resolveParams)
        {
            // The raw string is kept, and the list is rebuilt from scratch on each call.
            frageState.UserInput = resolveParams;
            string inp = resolveParams?.TrimEnd(';');
            frageState.GegebeneAntworten = new List<object>();
            // HasUserInput is true for any non-empty input, even when none of the ids match an
            // Antwort.
            frageState.HasUserInput = !string.IsNullOrEmpty(inp);
            if (frageState.HasUserInput)
            {
                // Ids are separated by ';'; an unknown id is skipped.
                foreach (string item in inp.Split(';'))
                {
                    Antwort ans = frageState.Antworten.FirstOrDefault(a => a.obj_id == item);

                    // don't add null objects
                    if (ans != null)
                    {
                        frageState.GegebeneAntworten.Add(ans);
                    }
                }
            }
        }

        /// <summary>
        /// Resolve question from input params.
        /// </summary>
        /// <param name="frageState"><see cref="FrageState"/> to resolve.</param>
        /// <param name="resolveParams">resolveParams Additional arguments list.</param>
        /// <param name="writeToScores">If true the user score will be updated.</param>
        /// <see cref="IFrageStateResolverBase.Resolve(FrageState, bool)"/>
        public void Resolve(FrageState frageState, string resolveParams, bool writeToScores = true)
        {
            SaveUserInputToFrageState(frageState, resolveParams);
            Resolve(frageState, writeToScores);
        }

        /// <summary>
        /// Resolve question from stored user input.
        /// </summary>
        /// <param name="frageState"><see cref="FrageState"/> to resolve.</param>
        /// <param name="writeToScores">Defines if result is written into Scores or not.</param>
        /// <see cref="IFrageStateResolverBase.Resolve(FrageState, bool)"/>
        public void Resolve(FrageState frageState, bool writeToScores = true)
        {
            List<string> correctAnsIds = frageState.Antworten.Where(a => a.IsKorrekt).Select(a => a.obj_id).ToList();
            // Every entry is cast to Antwort, so a null entry throws here.
            List<string> userAnsIds = frageState.GegebeneAntworten.Select(a => ((Antwort)a).obj_id).ToList();

            // Compare correct to given answers
            if (correctAnsIds.Count == userAnsIds.Count && correctAnsIds.Except(userAnsIds).Count() == 0)
            {
                frageState.IsCorrect = true;
            }
            else
            {
                frageState.IsCorrect = false;
            }

            ResolveFrageState(frageState, writeToScores);
        }

        /// <summary>
        /// Auto set an answer for the given question in dev mode.
        /// </summary>
        /// <param name="frageState"><see cref="FrageState"/> to modify.</param>
        /// <param name="correct">True sets the correct answer otherwise wrong one.</param>
        /// <see cref="IFrageStateResolverBase.AutoSetAnswerAndResolve(FrageState, bool)"/>
        public void AutoSetAnswerAndResolve(FrageState frageState, bool correct)
        {
            if (correct)
            {
                frageState.GegebeneAntworten.AddRange(frageState.Antworten.Where(a => a.IsKorrekt));
            }
            else
            {
                // If every answer is correct, null is added and the cast in Resolve throws.
                frageState.GegebeneAntworten.Add(frageState.Antworten.Where(a => !a.IsKorrekt).FirstOrDefault());
            }

            // It would not be nice if we do not resolve in this case
            Resolve(frageState, true);
        }
    }
}

using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using System.Collections.Generic;
using System.Linq;

namespace Bueffeln.Logic
{
    /// <summary>
    /// Logic to resolve the entered user input in the <see cref="FrageState"/>
    /// of question of type Typ.SwipePool.
    /// </summary>
    public class FrageStateResolver_SwipePool : FrageStateResolver_Base, IFrageStateResolver_SwipePool
    {
        /// <summary>
        /// Format of params:
        /// mode + :2140204-2-44-2-a3ec2bfbdb4348eb6d22c811658cef53
        /// </summary>
        /// <param name="frageState">The FrageState to update.</param>
        /// <param name="resolveParams">String with user input.</param>
        public void SaveUserInputToFrageState(FrageState frageState, string resolveParams)
        {
            // if user first reset and cancelled afterwards the saving window the 
            // resolveparams will be null or empty. This was leading to an uncatched exception
            if (string.IsNullOrWhiteSpace(resolveParams))
            {
                return;
            }

            // save user input globaly
            frageState.UserInput = resolveParams;

            string[] param = resolveParams.Split(':');

            // The input must be "mode:id" with exactly one colon.
            if (param.Length != 2)
            {
                return;
            }

            // get antwort clicked
            Antwort clickedAntwort = frageState.Antworten.Where(a => a.obj_id == param[1]).FirstOrDefault();

            // An unknown id changes nothing and leaves HasUserInput as it was.
            if (clickedAntwort == null)
            {
                return;
            }

            // A mode other than "add" or "remove" changes nothing but still sets HasUserInput
            // below.
            switch (param[0])
            {
                case "add":
                    frageState.GegebeneAntworten.Add(clickedAntwort);
                    break;

                case "remove":
                    // remove takes first occurance
                    frageState.GegebeneAntworten.Remove(clickedAntwort);
                    break;
            }

            // there is smth selected, set user input flag
            frageState.HasUserInput = true;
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
            // resolveParams is not used here; the stored list is resolved.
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

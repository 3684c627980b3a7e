using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using System.Collections.Generic;
using System.Linq;


namespace Bueffeln.Logic
{
    /// <summary>
    /// Logic to resolve the entered user input in the <see cref="FrageState"/>
    /// of question of type Typ.TextSequenz.
    /// </summary>
    public class FrageStateResolver_TextSequenz : FrageStateResolver_Base, IFrageStateResolver_TextSequenz
    {
        /// <summary>
        /// Format of params:
        /// answerid0;answerid1;answerid2;answerid3;
        /// </summary>
        /// <param name="frageState">The FrageState to update.</param>
        /// <param name="resolveParams">String with user input.</param>
        public void SaveUserInputToFrageState(FrageState frageState, string resolveParams)
        {
            // this is optional, empty answer allowed
            if (string.IsNullOrWhiteSpace(resolveParams))
            {
                // Blank input keeps the earlier order instead of clearing it.
                return;
            }

            // delete all old results
            frageState.GegebeneAntworten.Clear();

            // get every answer by its id, save in the given order
            string[] answers = resolveParams.Split(';');

            for (int i = 0; i < answers.Length; ++i)
            {
                string id = answers[i];
                Antwort ans = frageState.Antworten.Find(ant => ant.obj_id == id);

                // An unknown or empty id adds null, which moves every later entry back by one
                // position.
                frageState.GegebeneAntworten.Add(ans);

                // there is smth selected, set user input flag
                frageState.HasUserInput = true;
            }
        }

        /// <summary>
        /// Resolve question from input params.
        /// </summary>
        /// <param name="frageState"><see cref="FrageState"/> to resolve.</param>
        /// <param name="resolveParams">resolveParams Additional arguments list.</param>
        /// <param name="writeToScores">If true the user score will be updated.</param>
        /// <see cref="IFrageStateResolverBase.Resolve(FrageState, bool)"/>.
        public void Resolve(FrageState frageState, string resolveParams, bool writeToScores = true)
        {
            // resolveParams is not used here; the stored order is resolved.
            Resolve(frageState, writeToScores);
        }

        /// <summary>
        /// Resolve question from stored user input.
        /// </summary>
        /// <param name="frageState"><see cref="FrageState"/> to resolve.</param>
        /// <param name="writeToScores">Defines if result is written into Scores or not.</param>
        /// <see cref="IFrageStateResolverBase.Resolve(FrageState, bool)"/>.
        public void Resolve(FrageState frageState, bool writeToScores = true)
        {
            // compare saved list with zuordnung value !
            frageState.IsCorrect = true;

            // Check if every element is in the correct zuordnung
            // index + 1 must equal setid
            foreach (Antwort ant in frageState.Antworten)
            {
                // Each Antwort must be at the position equal to its Zuordnung (1-based); the first
                // placed item needs Zuordnung 1.
                if (!frageState.GegebeneAntworten.Contains(ant) || (frageState.GegebeneAntworten.IndexOf(ant) + 1 != ant.Zuordnung))
                {
                    frageState.IsCorrect = false;
                    break;
                }
            }

            ResolveFrageState(frageState, writeToScores);
        }

        /// <summary>
        /// Auto set an answer for the given question in dev mode.
        /// </summary>
        /// <param name="frageState"><see cref="FrageState"/> to modify.</param>
        /// <param name="correct">True sets the correct answer otherwise wrong one.</param>
        /// <see cref="IFrageStateResolverBase.AutoSetAnswerAndResolve(FrageState, bool)"/>.
        public void AutoSetAnswerAndResolve(FrageState frageState, bool correct)
        {
            if (correct)
            {
                // Only the correct answers are added, in list order, so any Antwort left out fails
                // the check in Resolve.
                frageState.GegebeneAntworten.AddRange(frageState.Antworten.Where(a => a.IsKorrekt));
            }
            else
            {
                frageState.GegebeneAntworten.Add(frageState.Antworten.Where(a => !a.IsKorrekt).FirstOrDefault());
            }

            // It would not be nice if we do not resolve in this case
            Resolve(frageState, true);
        }
    }
}

using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using System.Linq;

namespace Bueffeln.Logic
{
    /// <summary>
    /// Logic to resolve the entered user input in the <see cref="FrageState"/>
    /// of question of type Typ.MultiImageSelection.
    /// </summary>
    public class FrageStateResolver_MultiImageSelection : FrageStateResolver_Base, IFrageStateResolver_MultiImageSelection
    {
        /// <summary>
        /// Format of resolveParams:
        /// IsSelected | AntwortId.
        /// </summary>
        /// <param name="frageState">The FrageState to update.</param>
        /// <param name="resolveParams">String with user input.</param>
        public void SaveUserInputToFrageState(FrageState frageState, string resolveParams)
        {
            // Input is "True|id" or "False|id"; bool.Parse throws on any other first field.
            string[] splitParams = (resolveParams ?? "").Split('|');

            if (splitParams.Length >= 2)
            {
                // Find returns null for an unknown id, and a null entry is then added or removed.
                Antwort ans = frageState.Antworten.Find(a => a.obj_id == splitParams[1]);

                if (bool.Parse(splitParams[0]))
                {
                    // Selecting the same image twice adds it twice, and the first copy decides the
                    // position in Resolve.
                    frageState.GegebeneAntworten.Add(ans);
                }
                else
                {
                    // Remove takes out only the first copy and shifts the positions of all later
                    // selections.
                    frageState.GegebeneAntworten.Remove(ans);
                }

                // set hasUserInput flag
                if (frageState.GegebeneAntworten.Count >= 1)
                {
                    // set user input flag if we have an antwort selected
                    frageState.HasUserInput = true;
                }
                else
                {
                    // unset user input flag if no antworten are selected!
                    frageState.HasUserInput = false;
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
            // resolveParams is stored first.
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
            // compare saved list with zuordnung value !
            frageState.IsCorrect = true;
            // Every Antwort must be selected, and its selection position (1-based) must equal its
            // Zuordnung; the third selected image needs Zuordnung 3.
            foreach (Antwort antwort in frageState.Antworten)
            {
                if (!frageState.GegebeneAntworten.Contains(antwort) || (frageState.GegebeneAntworten.IndexOf(antwort) + 1 != antwort.Zuordnung))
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
        /// <see cref="IFrageStateResolverBase.AutoSetAnswerAndResolve(FrageState, bool)"/>
        public void AutoSetAnswerAndResolve(FrageState frageState, bool correct)
        {
            if (correct)
            {
                // AddRange adds the correct answers in list order, which matches the Zuordnung
                // check only if that order agrees with it.
                frageState.GegebeneAntworten.AddRange(frageState.Antworten.Where(a => a.IsKorrekt));
            }
            else
            {
                // FirstOrDefault adds null when no answer is wrong.
                frageState.GegebeneAntworten.Add(frageState.Antworten.Where(a => !a.IsKorrekt).FirstOrDefault());
            }

            // It would not be nice if we do not resolve in this case
            Resolve(frageState, true);
        }
    }
}

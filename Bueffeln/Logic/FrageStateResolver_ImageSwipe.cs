using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using System.Collections.Generic;
using System.Linq;

namespace Bueffeln.Logic
{
    /// <summary>
    /// Logic to resolve the entered user input in the <see cref="FrageState"/>
    /// of question of type Typ.ImageSwipe.
    /// </summary>
    public class FrageStateResolver_ImageSwipe : FrageStateResolver_Base, IFrageStateResolver_ImageSwipe
    {
        /// <summary>
        /// Format of params is:
        /// Antwort1-id # Left/Right position # Backgroundcolor.
        /// </summary>
        /// <param name="frageState">The FrageState to update.</param>
        /// <param name="resolveParams">String with user input.</param>
        public void SaveUserInputToFrageState(FrageState frageState, string resolveParams)
        {
            // Input is split on '#' into id, position and color; fewer than three fields is only
            // accepted as the single "-" reset token below.
            string[] inputParams = (resolveParams ?? "").Split('#');
            if (inputParams.Length >= 3)
            {
                string antwortId = inputParams[0];
                // int.Parse throws FormatException on a non-numeric field, so the position and
                // color fields must always be integers.
                int newPosition = int.Parse(inputParams[1]);
                int newColor = int.Parse(inputParams[2]);

                // position and color = -1, user just reseted order, so finish with empty gegebene antworten list
                if (newPosition == -1 && newColor == -1)
                {
                    // Position and color both -1 marks a reset; the list is emptied but
                    // HasUserInput keeps its previous value.
                    frageState.GegebeneAntworten.Clear();
                    return;
                }

                // all other cases a swiping with the user setup smth, set flag
                frageState.HasUserInput = true;

                // other, add with new color and position
                object[] antwortToAdd = new object[] { findAntwortFromIndex(antwortId, frageState), newPosition, newColor };
                // Each entry is an object[] of Antwort, position and color, and Resolve reads
                // indexes 1 and 2 from it.
                frageState.GegebeneAntworten.Add(antwortToAdd);
            }
            else if (inputParams.Length == 1 && inputParams[0] == "-")
            {
                // A lone "-" clears the stored entries exactly like the -1/-1 reset.
                frageState.GegebeneAntworten.Clear();
            }
        }

        /// <summary>
        /// Gets <see cref="Antwort"/> of given <see cref="FrageState"/> by given id.
        /// </summary>
        /// <param name="id">Antwort obj_id.</param>
        /// <param name="frageState">Object containing antwort.</param>
        /// <returns>The matching <see cref="Antwort"/>.</returns>
        public Antwort findAntwortFromIndex(string id, FrageState frageState)
        {
            // First throws InvalidOperationException when no Antwort has this id.
            return frageState.Antworten.First(a => a.obj_id.Equals(id));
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
            // resolveParams is not used here; the stored entries are resolved.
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
            // Only the count of correct answers is used; the ids themselves are never compared
            // with the stored entries.
            List<string> antwortIds = frageState.Antworten.Where(a => a.IsKorrekt).Select(a => a.obj_id).ToList();
            List<object> gegebeneAntwortIds = frageState.GegebeneAntworten;

            // Every swipe adds an entry, so swiping the same image twice makes the count differ
            // and the answer wrong.
            if (antwortIds.Count == gegebeneAntwortIds.Count)
            {
                // check all elements:
                // check if current index equals save index, so order must be saved correctly
                frageState.IsCorrect = true;

                // The cast to object[] means every stored entry must have the swipe shape; a plain
                // Antwort here throws InvalidCastException.
                foreach (object[] val in frageState.GegebeneAntworten)
                {
                    // An entry counts as right when its position equals its color, for example
                    // position 1 with color 1.
                    if ((int)val[1] != (int)val[2])
                    {
                        frageState.IsCorrect = false;
                        break;
                    }
                }
            }
            else
            {
                // With no correct answers and no entries the counts are both zero, so the check
                // above marks the question correct.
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
                // Entries use the object[] shape that Resolve casts to, with matching position and color.
                frageState.GegebeneAntworten.AddRange(frageState.Antworten.Where(a => a.IsKorrekt).Select(a => new object[] { a, 1, 1 }));
            }
            else
            {
                // FirstOrDefault gives a null Antwort when every answer is correct.
                frageState.GegebeneAntworten.Add(new object[] { frageState.Antworten.Where(a => !a.IsKorrekt).FirstOrDefault(), 1, 0 });
            }

            // It would not be nice if we do not resolve in this case
            Resolve(frageState, true);
        }
    }
}

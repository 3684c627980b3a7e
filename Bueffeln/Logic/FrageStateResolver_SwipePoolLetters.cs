using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using System;
using System.Linq;


namespace Bueffeln.Logic
{
    /// <summary>
    /// Logic to resolve the entered user input in the <see cref="FrageState"/>
    /// of question of type Typ.SwipePoolLetters.
     /// </summary>
    public class FrageStateResolver_SwipePoolLetters : FrageStateResolver_Base, IFrageStateResolver_SwipePoolLetters
    {
        /// <summary>
        /// Format of params:
        /// [add|remove] : Letter.
        /// </summary>
        /// <param name="frageState">The FrageState to update.</param>
        /// <param name="resolveParams">String with user input.</param>
        public void SaveUserInputToFrageState(FrageState frageState, string resolveParams)
        {
            if (string.IsNullOrWhiteSpace(resolveParams))
            {
                return;
            }

            // Input is "add:X" or "remove"; remove always takes off the last letter.
            string[] param = resolveParams.Split(':');

            if (param.Length >= 1)
            {
                if (param[0].Equals("remove"))
                {
                    if (frageState.GegebeneAntworten.Count >= 1)
                    {
                        frageState.GegebeneAntworten.RemoveAt(frageState.GegebeneAntworten.Count - 1);
                    }
                }
                else if (param[0].Equals("add") && param.Length >= 2)
                {
                    // Convert.ToChar throws unless the text is exactly one character.
                    frageState.GegebeneAntworten.Add(Convert.ToChar(param[1]));
                }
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

        /// <summary>
        /// Resolve question from input params.
        /// </summary>
        /// <param name="frageState"><see cref="FrageState"/> to resolve.</param>
        /// <param name="resolveParams">resolveParams Additional arguments list.</param>
        /// <param name="writeToScores">If true the user score will be updated.</param>
        /// <see cref="IFrageStateResolverBase.Resolve(FrageState, bool)"/>
        public void Resolve(FrageState frageState, string resolveParams, bool writeToScores = true)
        {
            // resolveParams is not used here; the stored letters are resolved.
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
            // correct answer could be multiplice seperated with: // -> cut right answer example ich habe // wir haben
            // if no correct separator found the whole string seems to be correct
            string[] correctAnswers = frageState.Antworten[0].Antworttext.Split(new[] { "//" }, StringSplitOptions.None);
            // The letters are joined in input order; any entry that is not a char makes Cast throw
            // InvalidCastException.
            string userAnswer = new string(frageState.GegebeneAntworten.Cast<char>().ToArray());

            // The comparison ignores case with invariant rules.
            if (correctAnswers.Any(c => c.Trim().ToUpperInvariant() == userAnswer.Trim().ToUpperInvariant()))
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
                // Add the letters of the first correct alternative one by one.
                foreach (char letter in frageState.Antworten[0].Antworttext.Split(new[] { "//" }, StringSplitOptions.None)[0].Trim())
                {
                    frageState.GegebeneAntworten.Add(letter);
                }
            }
            else
            {
                frageState.GegebeneAntworten.Add('#');
            }

            // It would not be nice if we do not resolve in this case
            Resolve(frageState, true);
        }
    }
}

using Bueffeln.Dtos.Gui;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Bueffeln.Logic
{
    /// <summary>
    /// Logic to resolve the entered user input in the <see cref="FrageState"/>
    /// of question of type Typ.Input.
    /// </summary>
    public class FrageStateResolver_Input : FrageStateResolver_Base, IFrageStateResolver_Input
    {
        /// <summary>
        /// The input text replace by the '[inp]' placeholders will be stored at
        /// gegebeneAntworten[replaceCounter][1].
        /// Note separated by '♦' and '♠'.
        /// </summary>
        /// <param name="frageState">The FrageState to update.</param>
        /// <param name="resolveParams">String with user input.</param>
        public void SaveUserInputToFrageState(FrageState frageState, string resolveParams)
        {
            // The raw string is kept on the state before parsing.
            frageState.UserInput = resolveParams;
            // Trailing '♦' is removed so that no empty last entry is produced; null stays null and
            // yields an empty list.
            string inp = resolveParams?.TrimEnd('♦');
            frageState.GegebeneAntworten = new List<object>();
            // HasUserInput is set again for every call and becomes true only if some entry has a
            // non-empty first field.
            frageState.HasUserInput = false;
            if (!string.IsNullOrEmpty(inp))
            {
                foreach (var answer in inp.Split('♦'))
                {
                    // Each entry is split on '♠' into a string array; Resolve compares field 0
                    // with the gap index and field 1 with the gap text.
                    var s = answer.Split('♠');
                    frageState.HasUserInput = frageState.HasUserInput || s[0].Length > 0;
                    frageState.GegebeneAntworten.Add(s);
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
        /// Resolve question from input params.
        /// </summary>
        /// <param name="frageState"><see cref="FrageState"/> to resolve.</param>
        /// <param name="writeToScores">If true the user score will be updated.</param>
        /// <see cref="IFrageStateResolverBase.Resolve(FrageState, bool)"/>
        public void Resolve(FrageState frageState, bool writeToScores = true)
        {
            // The gap texts come from exactly one Antwort; any other count is marked wrong without
            // writing scores.
            if (frageState.Antworten.Count != 1)
            {
                frageState.IsCorrect = false;
                return;
            }

            frageState.IsCorrect = true;

            // Group 2 is the lazy text between [inp] and [/inp], so each gap ends at the nearest
            // closing tag.
            Regex regex = new Regex(@"(\[inp\](.*?)\[\/inp\])");

            MatchCollection matches = regex.Matches(frageState.Antworten[0].Antworttext);

            for (int i = 0; i != matches.Count; ++i)
            {
                // A gap is looked up by its index as a string, for example "0" for the first gap;
                // a gap with no entry counts as wrong.
                var userInput = frageState.GegebeneAntworten.Cast<string[]>().FirstOrDefault(x => x[0] == i.ToString());
                // The comparison ignores case, so "Haus" matches "haus".
                if (userInput == null || matches[i].Groups[2].Value.ToLower() != userInput[1].ToLower())
                {
                    frageState.IsCorrect = false;
                    ResolveFrageState(frageState, writeToScores);
                    return;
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
            // Gaps are read from the Antworttext of the Antwort, as Resolve reads them.
            int startPoint = 0;
            int index = 0;
            var text = frageState.Antworten[0].Antworttext;
            // A tag at position 0 returns 0 and stops the loop, so a gap at the very start of the
            // text is never filled.
            while (text.IndexOf("[inp]", startPoint) > 0 && text.IndexOf("[/inp]", startPoint) > 0)
            {
                // The search skips past the 5 characters of "[inp]".
                startPoint = text.IndexOf("[inp]", startPoint) + 5;
                int endPos = text.IndexOf("[/inp]", startPoint);
                var inp = text.Substring(startPoint, endPos - startPoint);
                if (correct)
                {
                    // Field 0 holds the gap's index, under which Resolve looks the gap up.
                    frageState.GegebeneAntworten.Add(new string[] { (index++).ToString(), inp });
                }
                else
                {
                    frageState.GegebeneAntworten.Add(new string[] { "", inp });
                }
            }

            // It would not be nice if we do not resolve in this case
            Resolve(frageState, true);
        }
    }
}

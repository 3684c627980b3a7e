using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Bueffeln.Logic
{
    /// <summary>
    /// Logic to resolve the entered user input in the <see cref="FrageState"/>
    /// of question of type Typ.Select.
    /// </summary>
    public class FrageStateResolver_Select : FrageStateResolver_Base, IFrageStateResolver_Select
    {
        #region Constants
        /// <summary>
        /// Separator between the single answers of the params.
        /// </summary>
        private const char separatorAntworten = '♦';

        /// <summary>
        /// Separator between the fields of one answer.
        /// </summary>
        private const char separatorAntwort = '♠';


        /// <summary>
        /// Separator between the correct answer texts of one answer.
        /// </summary>
        private const char separatorRichtigeAntworten = '♣';

        #endregion Constants

        /// <summary>
        /// Answers separated by '♦', fields of an answer by '♠':
        /// field 1 holds the correct texts separated by '♣', field 2 the user answer.
        /// </summary>
        /// <param name="frageState">The FrageState to update.</param>
        /// <param name="resolveParams">String with user input.</param>
        public void SaveUserInputToFrageState(FrageState frageState, string resolveParams)
        {
            frageState.UserInput = resolveParams;
            // Trailing '♦' is removed so that no empty entry is produced.
            string inp = resolveParams?.TrimEnd('♦');
            frageState.GegebeneAntworten = new List<object>();
            frageState.HasUserInput = false;
            if (!string.IsNullOrEmpty(inp))
            {
                foreach (var answer in inp.Split('♦'))
                {
                    // Every entry needs three fields; s[2] throws IndexOutOfRangeException when
                    // fewer are given.
                    var s = answer.Split('♠');
                    // A field value of "undefined" means the user left the drop-down unselected.
                    frageState.HasUserInput = frageState.HasUserInput || s[2] != "undefined";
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
        /// Resolve question from stored user input.
        /// </summary>
        /// <param name="frageState"><see cref="FrageState"/> to resolve.</param>
        /// <param name="writeToScores">Defines if result is written into Scores or not.</param>
        /// <see cref="IFrageStateResolverBase.Resolve(FrageState, bool)"/>
        public void Resolve(FrageState frageState, bool writeToScores = true)
        {
            // The answer is correct when no entry has a user text outside its '♣'-separated list
            // of correct texts; an empty list is correct.
            frageState.IsCorrect = !frageState.GegebeneAntworten.Exists(x =>
            {
                string[] ans = x as string[];
                // The user text is field 2 of each entry.
                return ans != null && !ans[1].Split('♣').Contains(ans[2]);
            });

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
            string answer = "";
            // The options come from the first Antwort only; First throws when there are none.
            List<AntwortAuswahl> correctAnswers = BueffelnHelper.GetService<IAntwortAuswahlAccess>(true).GetAntwortAuswahl(frageState.Antworten.First().obj_id);

            // Gaps are read from the Antworttext of the Antwort as "set;nr", and each entry is
            // "set♠nr♠chosen Nr" as the page sends it: the right Nr, or another option of the set.
            foreach (Match gap in Regex.Matches(frageState.Antworten.First().Antworttext, @"\[select\](.*?);(.*?)\[/select\]"))
            {
                string set = gap.Groups[1].Value, nr = gap.Groups[2].Value;
                string chosen = correct ? nr.Split(separatorRichtigeAntworten)[0]
                    : correctAnswers.FirstOrDefault(a => a.AntwortSet.ToString() == set && !nr.Split(separatorRichtigeAntworten).Contains(a.Nr.ToString()))?.Nr.ToString() ?? "undefined";
                answer += set + separatorAntwort + nr + separatorAntwort + chosen + separatorAntworten;
            }

            // It would not be nice if we do not resolve in this case
            Resolve(frageState, answer, true);
        }
    }
}

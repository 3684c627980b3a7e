/*
 * Handles image-selection questions. SaveUserInputToFrageState parses a pipe-separated selection
 * and keeps the chosen answer as the single given answer. Resolve compares the given answer ids
 * with the ids of all correct answers and then scores the question through the base class.
 * AutoSetAnswerAndResolve fills in correct or incorrect answers itself and then goes through the
 * same Resolve path.
 */
namespace Bueffeln.Logic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Bueffeln.Dtos.Database;
    using Bueffeln.Dtos.Gui;
    using Bueffeln.Interfaces;
    using Xamarin.Forms;

    public class FrageStateResolver_ImageSelection : FrageStateResolver_Base, IFrageStateResolver_ImageSelection
    {
        public void SaveUserInputToFrageState(FrageState frageState, string resolveParams)
        {
            // Aufbau: sout.append(userinput+"|"+sfrage[i][5]+"|"+sfrage[i][6]);|
            var splitParams = (resolveParams ?? "").Split('|');

            // Input with fewer than two fields is ignored; null becomes an empty string, which
            // splits into one field.
            if (splitParams.Length >= 2)
            {
                // The second field is matched against each answer's obj_id, and the first match is
                // used.
                var antwort = frageState.Antworten.Find(a => a.obj_id.Equals(splitParams[1]));

                // bool.Parse accepts only "true" or "false", in any letter case, and throws
                // otherwise. A false flag leaves the earlier selection unchanged, while true
                // replaces it with this one answer.
                if (bool.Parse(splitParams[0]))
                {
                    (frageState.GegebeneAntworten as List<object>).Clear();
                    (frageState.GegebeneAntworten as List<object>).Add(antwort);
                    frageState.HasUserInput = true;
                }
            }
        }

        public void Resolve(FrageState frageState, string resolveParams, bool writeToScores = true)
        {
            this.SaveUserInputToFrageState(frageState, resolveParams);

            this.Resolve(frageState, writeToScores);
        }

        public void Resolve(FrageState frageState, bool writeToScores = true)
        {
            // gilt als richtig, wenn alle korrekten ausgewählt wurden.

            var alleKorrektenAntworten = frageState.Antworten.Where(a => a.IsKorrekt).Select(a => a.obj_id).ToList();
            var gegebeneAntworten = (frageState.GegebeneAntworten as List<object>).Select(a => (a as Antwort).obj_id).ToList();

            // Correct means equal counts and no correct id missing. For example, with correct ids
            // {A, B}: given {A, B} passes; given {A} fails on count; given {A, C} fails because
            // Except leaves {B}.
            if (alleKorrektenAntworten.Count == gegebeneAntworten.Count && alleKorrektenAntworten.Except(gegebeneAntworten).Count() == 0)
            {
                frageState.IsCorrect = true;
            }
            else
            {
                frageState.IsCorrect = false; ;
            }

            this.ResolveFrageState(frageState, writeToScores);
        }

        public void AutoSetAnswerAndResolve(FrageState frageState, bool correct)
        {
            // Answers are appended to GegebeneAntworten without clearing it first. Adding every
            // correct answer makes Resolve's check succeed; otherwise only the first incorrect
            // answer is added.
            if (correct)
            {
                (frageState.GegebeneAntworten as List<object>).AddRange(frageState.Antworten.Where(a => a.IsKorrekt));
            }
            else
            {
                (frageState.GegebeneAntworten as List<object>).Add(frageState.Antworten.Where(a => !a.IsKorrekt).FirstOrDefault());
            }

            // Scores are always written here, whatever the caller's setting.
            this.Resolve(frageState, true);
        }
    }
}

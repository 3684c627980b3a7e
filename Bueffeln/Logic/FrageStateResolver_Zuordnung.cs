/*
 * Evaluates matching questions from a delimited string of answers. SaveUserInputToFrageState
 * parses the string into GegebeneAntworten. Resolve marks the question correct only if every
 * entry's given part is an allowed alternative. AutoSetAnswerAndResolve builds such a string to
 * force a right or wrong result.
 */
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;
using System.Linq;
using System.Collections.Generic;
using System;

namespace Bueffeln.Logic
{
    public class FrageStateResolver_Zuordnung : FrageStateResolver_Base, IFrageStateResolver_Zuordnung
    {
        /// <summary>
        /// Input format: entries joined by '♦', each of the form '[obj_id]♠[expected]♠[given]',
        /// where expected may list alternatives joined by '♣'.
        /// </summary>
        const char separatorAntworten = '♦';
        const char separatorAntwort = '♠';
        const char separatorRichtigeAntworten = '♣';

        public void SaveUserInputToFrageState(FrageState frageState, string resolveParams)
        {
            frageState.UserInput = resolveParams;

            // A trailing '♦' is removed, and each call replaces earlier answers. HasUserInput
            // becomes true once any given part is not 'undefined'.
            string data = resolveParams?.TrimEnd(separatorAntworten);
            frageState.GegebeneAntworten = new List<object>();
            frageState.HasUserInput = false;
            if (string.IsNullOrEmpty(data) == false)
            {
                var gegebenAntworten = data.Split(separatorAntworten);
                foreach (var antwortInfo in gegebenAntworten)
                {
                    var info = antwortInfo.Split(separatorAntwort);
                    frageState.HasUserInput = frageState.HasUserInput || info[2] != "undefined";

                    (frageState.GegebeneAntworten as List<object>).Add(info);
                }
            }
        }

        public void Resolve(FrageState frageState, string resolveParams, bool writeToScores = true)
        {
            SaveUserInputToFrageState(frageState, resolveParams);
            Resolve(frageState, writeToScores);
        }

        public void Resolve(FrageState frageState, bool writeToScores = true)
        {
            // The question is correct when no entry has a given part outside its '♣' alternatives,
            // so an empty list also counts as correct.
            frageState.IsCorrect = !(frageState.GegebeneAntworten as List<object>).Exists(x =>
            {
                var info = x as string[];
                return info != null && info[1].Split(separatorRichtigeAntworten).Contains(info[2]) == false;
            });

            ResolveFrageState(frageState, writeToScores);
        }

        public void AutoSetAnswerAndResolve(FrageState frageState, bool correct)
        {
            // Für Zuordnungsfragen muß die Antwort anders Aufgebaut werden
            string data = "";
            if (correct)
            {
                data = string.Join(separatorAntworten.ToString(), frageState.Antworten.Select(a => a.obj_id + separatorAntwort + a.Zuordnung + separatorAntwort + a.Zuordnung));
            }
            else
            {
                List<string> answers = new List<string>();
                for (int i = 0; i < frageState.Antworten.Count; i++)
                {
                    // Wrong answers pair each entry with the Zuordnung of its mirror entry, at
                    // index Count-1-i. For A,B,C with x,y,z the given parts are z,y,x, so with an
                    // odd count the middle entry stays correct.
                    answers.Add(frageState.Antworten[i].obj_id + separatorAntwort + frageState.Antworten[i].Zuordnung + separatorAntwort + frageState.Antworten[(frageState.Antworten.Count - i) - 1].Zuordnung);
                }
                data = string.Join(separatorAntworten.ToString(), answers);
            }

            Resolve(frageState, data);
        }
    }
}

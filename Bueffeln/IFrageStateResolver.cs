/*
 * Declares saving user input into a FrageState and resolving it with or without resolve
 * parameters, or with an auto-set correct or wrong answer; scores are written by default.
 */
using Bueffeln.Dtos.Gui;


namespace Bueffeln
{
    public interface IFrageStateResolver
    {
        void SaveUserInputToFrageState(FrageState frageState, string resolveParams);

        void Resolve(FrageState frageState, string resolveParams, bool writeToScores = true);

        void Resolve(FrageState frageState, bool writeToScores = true);

        void AutoSetAnswerAndResolve(FrageState frageState, bool correct);

    }
}

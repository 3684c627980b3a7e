/*
 * Base for the question resolvers. Its constructor reads the correct, wrong and unanswered colours
 * from the app style into fields for subclasses. ResolveFrageState is the shared last step of
 * resolving: it optionally records the result with the question handler, then marks the question
 * answered.
 */
namespace Bueffeln.Logic
{
    using Bueffeln.Dtos.Enums;
    using Bueffeln.Dtos.Gui;
    using Bueffeln.Interfaces;
    using Xamarin.Forms;

    public class FrageStateResolver_Base
    {
        protected Color richtigColor;
        protected Color falschColor;
        protected Color unbeantwortetColor;

        public FrageStateResolver_Base()
        {
            this.richtigColor = BueffelnHelper.GetStyle().Frage_RichtigBeantwortet;
            this.falschColor = BueffelnHelper.GetStyle().Frage_FalschBeantwortet;
            this.unbeantwortetColor = BueffelnHelper.GetStyle().Blue;
        }

        /// <summary>
        /// Any IsCorrect value other than true is recorded as an incorrect answer. Status becomes
        /// Answered even when writeToScores is false.
        /// </summary>
        protected void ResolveFrageState(FrageState frageState, bool writeToScores = true)
        {
            if (writeToScores)
            {
                if (frageState.IsCorrect == true)
                {
                    BueffelnHelper.GetService<IFrageHandler>().SetCorrectAnswer(frageState.Frage);
                }
                else
                {
                    BueffelnHelper.GetService<IFrageHandler>().SetIncorrectAnswer(frageState.Frage);
                }
            }
            frageState.AbfrageStatus = AbfrageStatus.Answered;
        }
    }
}

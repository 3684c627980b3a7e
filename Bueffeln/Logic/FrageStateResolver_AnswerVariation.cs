/*
 * Answer-variation questions resolve exactly as multiple-choice ones, with nothing added.
 */
namespace Bueffeln.Logic
{
    public class FrageStateResolver_AnswerVariation : FrageStateResolver_MultipleChoice, IFrageStateResolver_AnswerVariation
    {
    }
}

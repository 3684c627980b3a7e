/*
 * Declares an AbfrageModus property, marking a Frage, recording correct or incorrect answers, and
 * returning header and limit texts.
 */
using Bueffeln.Dtos.Database;

namespace Bueffeln
{
    public interface IFrageHandler
    {
        AbfrageModus Modus { get; set; }

        void FrageMerken(Frage frage);

        void SetCorrectAnswer(Frage frage);

        void SetIncorrectAnswer(Frage frage);

        string GetHeaderText();

        string GetFragenLimit();
    }
}

/*
 * Declares debug data changes: setting the date of one Frage, and adding or removing markers for
 * correct answers and answer numbers.
 */
using System;

namespace Bueffeln
{
    public interface IDebugHelperAccess
    {
        void SetFrageAktualisiertAm(string frageId, DateTime date);
        void MarkCorrectAnswers();
        void RemoveMarkerCorrectAnswers();
        void ShowAnswerNumber();
        void RemoveAnswerNumber();
    }
}

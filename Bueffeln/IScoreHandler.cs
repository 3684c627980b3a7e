/*
 * Calculates int scores overall or per Thema, Kapitel, Unterkapitel or day, and offers void
 * recalculation and reset operations.
 */
using Bueffeln.Dtos.Database;
using System;

namespace Bueffeln
{
    public interface IScoreHandler
    {
        int CalculateScore();
        int CalculateScore(Thema thema);
        int CalculateScore(Kapitel kapitel);
        int CalculateScore(Unterkapitel unterkapitel);

        int CalculateTagesScore(DateTime day);

        void RecalculateFragenScores();

        void RecalculateTageswerte();

        void ResetScores();
    }
}

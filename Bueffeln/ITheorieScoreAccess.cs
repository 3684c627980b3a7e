/*
 * Inserts TheorieScore records from either an id or a full object, reads them per Theorie or per
 * Thema, calculates int scores overall or per Kapitel, and resets them.
 */
using System.Collections.Generic;
using Bueffeln.Dtos.Database;

namespace Bueffeln
{
    public interface ITheorieScoreAccess
    {
        void InsertTheorieScore(string theorieId);
        void InsertTheorieScore(TheorieScore theorieScore);

        TheorieScore GetTheorieScore(string theorieId);
        List<TheorieScore> GetTheorieScores(string themaId);

        int CalculateScore();
        int CalculateScore(Kapitel kapitel);

        void ResetScores();
    }
}

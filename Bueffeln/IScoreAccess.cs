/*
 * Stores and reads Score records. It covers single and batch adds, per-Frage and total counts,
 * sync-flag setting and resetting, and score selection for web sync, either new scores per Thema
 * or all of them.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface IScoreAccess
    {
        /// <summary>
        /// AddScore records one answer from a Frage and a bool; AddScores takes Score objects that
        /// are already built.
        /// </summary>
        void AddScore(Frage frage, bool correct);
        void AddScores(List<Score> scores);

        List<Score> GetNewScoresForWebSync(string themaId);
        List<Score> GetAllScoresForWebSync();

        void DeleteDuplicates();
        void SetSyncFlag();

        int GetFrageCount(string frageId);
        int GetScoreCount();
        List<Score> GetAllScores(string frageId);
        void ResetSyncFlag();

        void SetLernalgorithmusAfterUpdate();
    }
}

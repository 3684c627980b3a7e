/*
 * Declares FrageScore work: recalculating from one answer's correctness and learn time or by frage
 * id, listing all scored frage ids, and fetching one score.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using System;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface IFrageScoreAccess
    {
        FrageScore RecalculateFrageScore(Frage frage, bool correct, DateTime lastLearn);

        void RecalculateFrageScore(string frageId);

        List<string> GetAllFrageScores_FrageIds();

        FrageScore GetFrageScore(string frageId);
    }
}

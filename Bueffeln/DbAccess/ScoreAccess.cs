/*
 * Reads and writes answer scores in the Scores table, tagging each with the learning algorithm
 * that was set when it was saved. Most queries filter by that algorithm and by theme. The
 * algorithm is either the current setting or Lernalgorithmus.Blank for web sync, and the theme
 * filter joins frage_id to Frage.thema_id. GetNewScoresForWebSync returns Blank scores whose
 * SyncedFlag is unset, while SetSyncFlag and ResetSyncFlag change the flag for all Blank scores of
 * the current theme.
 */
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;

namespace Bueffeln.DbAccess
{
    public class ScoreAccess : AccessBase, IScoreAccess
    {
        public void AddScore(Frage frage, bool correct)
        {
            // A correct answer is stored as 1 and a wrong one as 0, stamped with the current local
            // time as a Unix timestamp.
            DbInsert(new Score
            {
                frage_id = frage.obj_id,
                ScoreVal = correct ? 1 : 0,
                SaveTime = DateTimeExtensions.ToUnixTimestamp(System.DateTime.Now),
                Lernalgorithmus = BueffelnHelper.GetDbSettings().Lernalgorithmus
            });
        }

        public void AddScores(List<Score> scores)
        {
            DbInsertAll(scores);
        }

        public List<Score> GetNewScoresForWebSync(string themaId)
        {
            // A SyncedFlag of NULL counts as unsynced, so rows inserted without the flag are
            // returned as well.
            return DbQuery<Score>($"SELECT s.* FROM Scores s INNER JOIN Frage f ON s.frage_id = f.obj_id " +
                $"WHERE f.thema_id = ? AND IFNull(s.SyncedFlag, 0) = 0 AND s.Lernalgorithmus = {(int)Lernalgorithmus.Blank}", themaId);
        }

        public List<Score> GetAllScoresForWebSync()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            return DbQuery<Score>("SELECT s.* FROM Scores s INNER JOIN Frage f ON s.frage_id = f.obj_id " +
                $"WHERE f.thema_id = ? AND s.Lernalgorithmus = {(int)Lernalgorithmus.Blank}", thema.obj_id);
        }

        public void DeleteDuplicates()
        {
            // For each row, cnt counts the rows with equal frage_id, savetime and score whose id
            // is not larger, so only the lowest id of each group has cnt 1 and survives; identical
            // rows 5, 7 and 9 give cnt 1, 2 and 3, and 7 and 9 are deleted. A row with NULL in a
            // compared column never matches, not even itself, so it is kept.
            var sqlStmt = "DELETE FROM Scores\r\n" +
                            "                            WHERE id IN (\r\n" +
                            "\t                            SELECT id\r\n" +
                            "\t                            FROM (\r\n" +
                            "\t\t                            select id, frage_id, savetime, score, (select count(*) from Scores b where a.frage_id = b.frage_id AND a.savetime = b.savetime AND a.score = b.score AND  a.id >= b.id) as cnt\r\n" +
                            "\t\t                            from Scores a\r\n" +
                            "\t                            ) v\r\n" +
                            "\t                            WHERE v.cnt > 1\r\n" +
                            "                            )";
            DbExecute(sqlStmt);
        }

        public void SetSyncFlag()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            DbExecute($"UPDATE Scores SET SyncedFlag = 1 WHERE frage_id IN (SELECT f.obj_id FROM Frage f WHERE f.thema_id = ?) AND Lernalgorithmus = {(int)Lernalgorithmus.Blank}", thema.obj_id);
        }

        public void ResetSyncFlag()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            DbExecute($"UPDATE Scores SET SyncedFlag = 0 WHERE frage_id IN (SELECT f.obj_id FROM Frage f WHERE f.thema_id = ?) AND Lernalgorithmus = {(int)Lernalgorithmus.Blank}", thema.obj_id);

        }

        public int GetFrageCount(string frageId)
        {
            // Counts only scores recorded under the currently configured algorithm, so changing
            // that setting changes the result.
            return DbExecuteScalar<int>("SELECT COUNT(*) FROM Scores WHERE frage_id = ? AND Lernalgorithmus = ?", frageId, (int)BueffelnHelper.GetDbSettings().Lernalgorithmus);
        }

        public int GetScoreCount()
        {
            return DbExecuteScalar<int>("SELECT COUNT(*) FROM Scores");
        }

        public List<Score> GetAllScores(string frageId)
        {
            // Oldest first, and limited to the current algorithm.
            return DbQuery<Score>($"SELECT s.* FROM Scores s WHERE s.frage_id = ? AND Lernalgorithmus = {(int)BueffelnHelper.GetDbSettings().Lernalgorithmus} ORDER BY s.savetime", frageId);
        }

        public void SetLernalgorithmusAfterUpdate()
        {
            // Only themes that have scores are handled. For each, the theme's own Lernalgorithmus
            // setting (default Blank) is parsed case-insensitively and written into its scores
            // whose algorithm is NULL or 0, so rows already tagged stay as they are. Enum.Parse
            // throws if the stored text names no enum member.
            var themen = DbQuery<Thema>("SELECT DISTINCT t.* FROM Scores s INNER JOIN Frage f ON s.frage_id = f.obj_id INNER JOIN Thema t ON t.obj_id = f.thema_id");
            foreach(var thema in themen)
            {
                var lernalgorithmus = (Lernalgorithmus) System.Enum.Parse(typeof(Lernalgorithmus), BueffelnHelper.GetService<IDbSettingsHandler>().GetDbSettingsValue(thema, "Lernalgorithmus", Lernalgorithmus.Blank, true), true);
                DbExecute($"UPDATE Scores SET Lernalgorithmus = {(int)lernalgorithmus} WHERE frage_id IN (SELECT f.obj_id FROM Frage f WHERE f.thema_id = ?) AND IFNull(Lernalgorithmus, 0) = 0", thema.obj_id);
            }
        }
    }
}

/*
 * Records which theory items have been viewed and turns that into a progress percentage per topic
 * or per theory chapter. Viewing an item loads or creates its TheorieScore row, marks it watched
 * with a UTC Unix timestamp and upserts it. The score methods divide the count of theory items
 * that have a score row by the total from ITheorieAccess and truncate to a whole percent. The
 * topic-wide variants use the current topic from IThemaAccess.GetThema().
 */
using System;
using Bueffeln.Dtos.Database;
using System.Collections.Generic;
using System.Linq;

namespace Bueffeln.DbAccess
{
    public class TheorieScoreAccess : AccessBase, ITheorieScoreAccess
    {
        public void InsertTheorieScore(string theorieId)
        {
            // GetTheorieScore never returns null, so this also works for a first view; a repeated
            // view keeps the row and only refreshes ViewDate.
            TheorieScore item = GetTheorieScore(theorieId);
           
            item.Watched = true;
            item.ViewDate = DateTime.Now.ToUniversalTime().ToUnixTimestamp();
            
            InsertTheorieScore(item);
        }

        public void InsertTheorieScore(TheorieScore theorieScore)
        {
            DbInsertOrReplace(theorieScore);
        }

        public TheorieScore GetTheorieScore(string theorieId)
        {
            TheorieScore theorieScore = DbQuery<TheorieScore>("SELECT * FROM TheorieScore WHERE theorie_id = ?", theorieId).FirstOrDefault();
            if (theorieScore == null)
            {
                // This is an unsaved default for items never viewed, so callers that only read it
                // get Watched false without a row being created.
                theorieScore = new TheorieScore { Watched = false, theorie_id = theorieId };
            }

            return theorieScore;
        }

        public List<TheorieScore> GetTheorieScores(string themaId)
        {
            return DbQuery<TheorieScore>("SELECT tc.* FROM TheorieScore tc INNER JOIN Theorie t ON tc.theorie_id = t.obj_id WHERE t.thema_id = ?", themaId).ToList();
        }

        private double GetWatchedAmount()
        {
            // Counts theory items joined to any TheorieScore row without checking the Watched
            // flag, so a row saved with Watched false through the object overload still counts.
            string query = "SELECT COUNT(*) AS TheorieCount FROM Theorie INNER JOIN TheorieScore ON Theorie.obj_id = TheorieScore.theorie_id WHERE thema_id = ?";
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            return DbExecuteScalar<double>(query, thema.obj_id);
        }

        private double GetWatchedAmount(Kapitel kapitel)
        {
            string query = "SELECT COUNT(*) AS TheorieCount FROM Theorie INNER JOIN TheorieScore ON Theorie.obj_id = TheorieScore.theorie_id WHERE TheorieKapitelID = ?";

            return DbExecuteScalar<double>(query, kapitel.obj_id);
        }

        public int CalculateScore()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            double count = GetWatchedAmount();
            double amount = BueffelnHelper.GetService<ITheorieAccess>().GetAnzahlTheorieItems(thema.obj_id);
            // Guards against a topic or chapter without theory items, which would otherwise give
            // 0/0.
            if (amount == 0)
            {
                return 0;
            }
            // Example: 2 viewed items out of 3 gives 66.67, and the cast truncates it to 66.
            int score = (int)((count / amount) * 100);

            return score;
        }

        public int CalculateScore(Kapitel kapitel)
        {
            double count = GetWatchedAmount(kapitel);
            double amount = BueffelnHelper.GetService<ITheorieAccess>().GetAnzahlTheorieItems(kapitel);
            if (amount == 0)
            {
                return 0;
            }
            int score = (int)((count / amount) * 100);

            return score;
        }

        /// <summary>
        /// Clears the scores of every topic, not only the current one.
        /// </summary>
        public void ResetScores()
        {
            string query = "DELETE FROM TheorieScore";
            DbExecute(query);
        }
    }
}

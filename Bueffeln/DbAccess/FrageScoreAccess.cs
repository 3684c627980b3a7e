/*
 * Keeps the per-question learning state in FrageScore current, using the answer history in the
 * Scores table. That state is a correct-in-row streak, a score and the follow-up date for asking
 * the question again. Both RecalculateFrageScore overloads start from GetFrageScore, which
 * supplies a default record when none exists, and both end with an insert-or-replace. History
 * queries only count answers saved up to now under the currently configured Lernalgorithmus, so
 * changing that setting changes which answers count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos;
using Bueffeln.Interfaces;

namespace Bueffeln.DbAccess
{
    public class FrageScoreAccess : AccessBase, IFrageScoreAccess
    {
        #region "IFrageScoreAccess Implementation"

        public List<string> GetAllFrageScores_FrageIds()
        {
            // Reads ids from Scores, the answer history, not from FrageScore. Each question with
            // at least one recorded answer appears once.
            return (from a in DbQuery<Score>("SELECT DISTINCT frage_id FROM scores") select a.frage_id).ToList();
        }

        public void RecalculateFrageScore(string frageId)
        {
            // Rebuilds everything from history. The streak comes from the newest three answers,
            // and the follow-up flag is true when the newest answer scored above zero.
            var frageScore = GetFrageScore(frageId);
            frageScore.CorrectInRow = GetCorrectInRow(frageId);
            frageScore.Score = GetScore(frageId);
            frageScore.FollowUpDate = CalculateWiedervorlageDate(GetLastLearnTime(frageId), frageId, frageScore.CorrectInRow > 0, frageScore.Score).ToUnixTimestamp();

            DbInsertOrReplace(frageScore);
        }

        /// <summary>
        /// Incremental variant that advances the streak from the stored value. Score and follow-up
        /// date still read Scores, so they include the current answer only if it was saved before
        /// this call.
        /// </summary>
        public FrageScore RecalculateFrageScore(Dtos.Database.Frage frage, bool correct, DateTime lastLearn)
        {
            var frageScore = GetFrageScore(frage.obj_id);
            frageScore.CorrectInRow = GetCorrectInRow(frageScore.CorrectInRow, correct);
            frageScore.Score = GetScore(frage.obj_id);
            frageScore.FollowUpDate = CalculateWiedervorlageDate(lastLearn, frage.obj_id, correct, frageScore.Score).ToUnixTimestamp();

            DbInsertOrReplace(frageScore);
            return frageScore;
        }

        public FrageScore GetFrageScore(string frageId)
        {
            var frageScore = DbQuery<FrageScore>("SELECT * FROM FrageScore WHERE frage_id = ?", frageId).FirstOrDefault();
            if (frageScore == null)
            {
                // A question without a record starts with no streak, score 0 and a follow-up date
                // of now. This default is not stored here.
                frageScore = new FrageScore
                {
                    CorrectInRow = 0,
                    FollowUpDate = DateTime.Now.ToUnixTimestamp(),
                    frage_id = frageId,
                    Score = 0
                };
            }
            return frageScore;
        }

        private DateTime GetLastLearnTime(string frageId)
        {
            // Newest answer first, with id breaking ties between answers that share the same
            // savetime. With no answer at all, the current time is used.
            string sql = @"select * from Scores a where savetime <= ? and frage_id = ? and Lernalgorithmus = ? order by savetime desc, id desc limit 1";
            var result = DbQuery<Score>(sql, DateTime.Now.ToUnixTimestamp(), frageId, (int)BueffelnHelper.GetDbSettings().Lernalgorithmus);
            if (result.Count == 0)
            {
                return DateTime.Now;
            }
            return result[0].SaveTime.UnixTimeStampToDateTime();
        }

        private DateTime CalculateWiedervorlageDate(DateTime lastLearn, string frageId, bool correct, double score)
        {
            // Up to the eight newest answers, newest first, feed the streak that is used only for
            // the interval.
            var answers = DbQuery<Score>("SELECT * FROM Scores WHERE frage_id = ? AND savetime <= ? and Lernalgorithmus = ? ORDER BY savetime DESC LIMIT 8", frageId, DateTime.Now.ToUnixTimestamp(), (int)BueffelnHelper.GetDbSettings().Lernalgorithmus);
            int correctInRow = GetCorrectInRow_FollowUpDate(correct, answers);
            int daysToFollow;
            // The interval in days is round(e^(n-1)). n=0 gives 0.37, rounded to 0; n=1 gives 1;
            // n=2 gives 2.72, rounded to 3. From three correct answers on, the question moves 999
            // days out.
            if (correctInRow < 3)
            {
                daysToFollow = (int)Math.Round(Math.Exp(correctInRow - 1), 0);
            }
            else
            {
                daysToFollow = 999;
            }

            DateTime result;
            if (answers.Count > 0)
            {
                // A zero interval schedules the question after score days, which is part of a day
                // for scores below 1, plus 0–15 random minutes; score 0.5 gives about 12 hours.
                // Other intervals are moved earlier by up to 3 random hours.
                if (daysToFollow == 0)
                {
                    double wert = new Random().NextDouble() * 15;
                    result = lastLearn.AddDays(score).AddMinutes(wert);
                }
                else
                {
                    double wert = new Random().NextDouble() * -3;
                    result = lastLearn.AddDays(daysToFollow).AddHours(wert); ;
                }
            }
            else
            {
                // Without any recorded answer, the interval is applied exactly, with no random
                // part.
                result = lastLearn.AddDays(daysToFollow);
            }
            return result;
        }

        private int GetCorrectInRow_FollowUpDate(bool correct, List<Score> scores)
        {
            if (correct)
            {
                // Counts the leading run of answers scoring at least 0.8 and stops at the first
                // weaker one, so 0.9, 1.0, 0.5, 1.0 gives 2. A wrong current answer gives 0.
                return scores.TakeWhile(oScore => oScore.ScoreVal >= 0.8).Count();
            }
            return 0;
        }

        private int GetCorrectInRow(int currentValue, bool correct)
        {
            if (correct)
            {
                // The streak is capped at 3, so 3 stays 3 after another correct answer; a wrong
                // answer resets it to 0.
                if (currentValue < 3)
                {
                    return currentValue + 1;
                }
                else
                {
                    return currentValue;
                }
            }
            return 0;
        }

        private int GetCorrectInRow(string frageId)
        {
            string sql = @"select *
                        from Scores a 
                        where savetime <= ? and frage_id = ? and Lernalgorithmus = ?
                        order by savetime desc, id desc
                        limit 3";
            var scores = DbQuery<Score>(sql, DateTime.Now.ToUnixTimestamp(), frageId, (int)BueffelnHelper.GetDbSettings().Lernalgorithmus);

            int correctInRow = 0;
            for (int i = 0; i < scores.Count; i++)
            {
                // Here any non-zero score counts as correct, unlike the 0.8 threshold used for the
                // interval. The count stops at the first exact zero and is at most 3.
                if (scores[i].ScoreVal == 0f)
                {
                    return correctInRow;
                }
                correctInRow++;
            }
            return correctInRow;
        }

        private float GetScore(string frageId)
        {
            string sql = @"select *
                        from Scores a 
                        where savetime <= ? and frage_id = ? and Lernalgorithmus = ?
                        order by savetime desc, id desc
                        limit 3";
            var scores = DbQuery<Score>(sql, DateTime.Now.ToUnixTimestamp(), frageId, (int)BueffelnHelper.GetDbSettings().Lernalgorithmus);

            float score = 0f;
            // The two historical algorithms take only the newest answer, cut to a whole number, so
            // 0.9 becomes 0.
            if (BueffelnHelper.GetDbSettings().Lernalgorithmus == Lernalgorithmus.HistorischModerater || BueffelnHelper.GetDbSettings().Lernalgorithmus == Lernalgorithmus.HistorischStrenger)
            {
                if (scores.Count > 0)
                {
                    score = (int)scores[0].ScoreVal;
                }
            }
            else
            {
                //Die letzten 3 Antworten auswerten
                for (int i = 0; i < scores.Count; i++)
                {
                    // The weights are 3/6, 2/6 and 1/6 from newest to oldest, so answers 1, 1, 0
                    // give 0.5 + 0.333 = 0.833. Fewer than three answers lower the possible
                    // maximum, and the result is clamped to 0..1.
                    score += (float)scores[i].ScoreVal * (3 - i) / 6f;
                }
                if (score < 0f)
                {
                    score = 0f;
                }
                else if (score > 1f)
                {
                    score = 1f;
                }
            }

            return score;
        }

        #endregion "IFrageScoreAccess Implementation"
    }
}

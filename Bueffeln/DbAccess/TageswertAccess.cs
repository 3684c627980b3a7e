/*
 * Keeps one Tageswerte row per day, keyed by the Unix timestamp of that day's midnight, with
 * counts of correct and wrong answers and a score. GetTageswert finds or creates the row for a
 * date and sets IsNew, which SaveTageswert and AddAnswer use to choose between insert and update.
 * GetBlankTageswerte does not read that table; it recomputes daily totals directly from Scores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos;

namespace Bueffeln.DbAccess
{
    public class TageswertAccess : AccessBase, ITageswertAccess
    {
        public void ClearTageswerte()
        {
            DbDeleteAll<Tageswert>();
        }

        public List<Tageswert> GetBlankTageswerte()
        {
            var subSelectFragenFilter = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectThema(false);
            // Groups scores by local calendar day: date(..., 'localtime') gives the local date,
            // and strftime('%s', ..., 'utc') turns that date's midnight back into epoch seconds.
            // Because score is 1 or 0, SUM(-1 * (score - 1)) counts the zeros; scores 1, 0 and 1
            // on one day give correct 2 and false 1.
            var sqlStmt = "SELECT strftime('%s',date(savetime, 'unixepoch', 'localtime'), 'utc') as savetime, SUM(score) AS correct, SUM(-1 * (score - 1)) AS false FROM Scores s " +
                             "INNER JOIN (" + subSelectFragenFilter +
                             $") f ON s.frage_id = f.obj_id WHERE s.Lernalgorithmus = {(int)BueffelnHelper.GetDbSettings().Lernalgorithmus} " +
                             "GROUP BY strftime('%s',date(savetime, 'unixepoch', 'localtime'), 'utc')";
            return DbQuery<Tageswert>(sqlStmt).ToList();
        }

        public Tageswert GetFirstTageswert()
        {
            // Limited to rows up to today, so rows dated later are ignored.
            return DbQuery<Tageswert>($"SELECT * FROM Tageswerte WHERE savetime <= ? ORDER BY savetime limit 1", DateTimeExtensions.ToUnixTimestamp(System.DateTime.Now.Date)).FirstOrDefault();
        }

        public Tageswert GetLastTageswert()
        {
            return DbQuery<Tageswert>($"SELECT * FROM Tageswerte WHERE savetime <= ? ORDER BY savetime DESC limit 1", DateTimeExtensions.ToUnixTimestamp(System.DateTime.Now.Date)).FirstOrDefault();
        }

        public Tageswert GetLastTageswertBefore(System.DateTime date)
        {
            // Strictly before the given day, so that day's own row is left out.
            return DbQuery<Tageswert>($"SELECT * FROM Tageswerte WHERE savetime < ? ORDER BY savetime DESC limit 1", DateTimeExtensions.ToUnixTimestamp(date.Date)).FirstOrDefault();
        }

        public List<Tageswert> GetTageswerte(System.DateTime startDate, System.DateTime endDate)
        {
            return DbQuery<Tageswert>($"SELECT * FROM Tageswerte WHERE savetime >= ? AND savetime <= ?", DateTimeExtensions.ToUnixTimestamp(startDate.Date), DateTimeExtensions.ToUnixTimestamp(endDate.Date)).OrderBy(a => a.Savetime).ToList();
        }

        public List<Tageswert> GetTageswerteSeit(System.DateTime startDate)
        {
            // Unlike GetTageswerte, startDate keeps its time of day, so a start after midnight
            // leaves out the row keyed at that day's midnight.
            return DbQuery<Tageswert>($"SELECT * FROM Tageswerte WHERE savetime >= ? AND savetime <= ?", DateTimeExtensions.ToUnixTimestamp(startDate), DateTimeExtensions.ToUnixTimestamp(System.DateTime.Now.Date)).OrderBy(a => a.Savetime).ToList();
        }

        public void SaveTageswert(Tageswert tageswert)
        {
            // Replaces the day's values instead of adding to them.
            var tw = GetTageswert(tageswert.Savetime.UnixTimeStampToDateTime());
            tw.Correct = tageswert.Correct;
            tw.False = tageswert.False;
            tw.Score = tageswert.Score;
            if(tw.IsNew)
            {
                DbInsert(tw);
            }
            else
            {
                DbUpdate(tw);
            }
        }

        public void AddAnswer(bool correct, double score)
        {
            // Adds one answer to today's counters, while score is overwritten with the value
            // passed in.
            var tw = GetTageswert(System.DateTime.Now);
            if (correct)
            {
                tw.Correct += 1;
            }
            else
            {
                tw.False += 1;
            }

            tw.Score = score;

            if (tw.IsNew)
            {
                DbInsert(tw);
            }
            else
            {
                DbUpdate(tw);
            }
        }

        private Tageswert GetTageswert(System.DateTime date)
        {
            // A missing row yields a new zeroed row with IsNew set; a row found here gets IsNew
            // set to false.
            var tw = DbQuery<Tageswert>("SELECT * FROM Tageswerte WHERE savetime = ?", DateTimeExtensions.ToUnixTimestamp(date.Date)).FirstOrDefault();
            if (tw == null)
            {
                tw = new Tageswert() { Savetime = DateTimeExtensions.ToUnixTimestamp(date.Date), Correct = 0, False = 0, Score = 0, IsNew = true };
            }
            else
            {
                tw.IsNew = false;
            }

            return tw;
        }
    }
}

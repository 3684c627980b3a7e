/*
 * Turns aggregate scores from the query service into whole numbers, either overall, per Thema,
 * Kapitel or Unterkapitel, or per day, and rebuilds stored score data. RecalculateTageswerte
 * reuses CalculateTagesScore to fill each daily record. ResetScores zeroes the scores and then
 * moves the web sync date to the server time, but only when that time can be fetched.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Logic;
using System;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    public class ScoreHandler : IScoreHandler
    {
        /// <summary>
        /// Static and public, so every ScoreHandler instance shares this one lock, along with any
        /// other code that takes it; it serializes the daily-value rebuilds.
        /// </summary>
        public static object _lock = new object();

        public int CalculateScore()
        {
            var data = BueffelnHelper.GetService<IQueryAccess>().GetScore();
            return RoundScore(data.Score);
        }

        public int CalculateScore(Thema thema)
        {
            var data = BueffelnHelper.GetService<IQueryAccess>().GetScore(thema);
            return RoundScore(data.Score);

        }
        public int CalculateScore(Kapitel kapitel)
        {
            var data = BueffelnHelper.GetService<IQueryAccess>().GetScore(kapitel);
            return RoundScore(data.Score);
        }
        public int CalculateScore(Unterkapitel unterkapitel)
        {
            var data = BueffelnHelper.GetService<IQueryAccess>().GetScore(unterkapitel);
            return RoundScore(data.Score);
        }

        public int CalculateTagesScore(DateTime day)
        {
            var data = BueffelnHelper.GetService<IQueryAccess>().GetTagesScore(day);
            return RoundScore(data.Score);
        }

        /// <summary>
        /// Math.Round without a mode rounds midpoints to the even neighbour: 72.5 gives 72 and 73.5
        /// gives 74.
        /// </summary>
        private int RoundScore(double score)
        {
            return (int)Math.Round(score);
        }

        public void RecalculateFragenScores()
        {
            // All per-question recalculations run in one transaction, so they are committed
            // together.
            BueffelnHelper.GetService<IDatabaseAccess>().RunInTransaction(() =>
            {
                var frage_ids = BueffelnHelper.GetService<IFrageScoreAccess>().GetAllFrageScores_FrageIds();
                foreach (var frage_id in frage_ids)
                {
                    BueffelnHelper.GetService<IFrageScoreAccess>().RecalculateFrageScore(frage_id);
                }
            });
        }

        public void RecalculateTageswerte()
        {
            lock (_lock)
            {
                BueffelnHelper.GetService<IDatabaseAccess>().RunInTransaction(() =>
                {
                    var tageswertAccess = BueffelnHelper.GetService<ITageswertAccess>();
                    tageswertAccess.ClearTageswerte();

                    var tages = tageswertAccess.GetBlankTageswerte();

                    foreach (var t in tages)
                    {
                        var now = IntExtensions.UnixTimeStampToDateTime(t.Savetime);
                        // The day score is rounded to an integer before scaling, so a day scoring
                        // 73 is stored as 0.73 and no further decimals are kept.
                        var tw = new Tageswert() { Savetime = t.Savetime, Correct = t.Correct, False = t.False, Score = CalculateTagesScore(now) / 100.0 };
                        tageswertAccess.SaveTageswert(tw);
                    }
                });
            }
        }

        /// <summary>
        /// Sets all scores to 0
        /// </summary>
        public void ResetScores()
        {
#pragma warning disable CC0068
            // MinValue marks that no server time was obtained; the check after the try relies on
            // it.
            var dt = DateTime.MinValue;
#pragma warning restore CC0068
            var raw_id = BueffelnHelper.GetService<IThemaAccess>().GetThema(false).obj_id;

            //set scores 0
            BueffelnHelper.GetService<IGeneralAccess>().ResetScores(raw_id, true);
            try
            {
                // Blocks the calling thread until the server time arrives. Any failure, including
                // one wrapped by Result, lands in the empty catch and leaves dt at MinValue.
                dt = System.Threading.Tasks.Task.Run(async () =>
                {
                    var utctime = await BueffelnHelper.GetService<IWebServiceAccess>().GetServerTimeAsync();
                    
                    return dt = utctime;
                }).Result;
            }
            catch (Exception)
            {
                //put nothing -> no exception logging when no internet
            }
            if (dt != DateTime.MinValue)
            {
                BueffelnHelper.GetService<IWebSyncHandler>().SetLastSyncDate(dt, raw_id);
            }
        }
    }
}

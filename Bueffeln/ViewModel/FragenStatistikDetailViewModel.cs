/*
 * Shows question statistics in learning order for the subchapter or chapter chosen in the
 * statistics view, or for all questions, and on a tap shows one question's saved answer history.
 * The constructor loads the question order with a new FrageReihenfolgeHandler and fetches the
 * statistics items for the chosen scope. It then keeps only the items whose FrageId appears in
 * that order, arranged in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Bueffeln.Model;

namespace Bueffeln.ViewModel
{
    public class FragenStatistikDetailViewModel
    {
        private List<Bueffeln.Dtos.Database.FragenStatistikDetailItem> statistikFragen;
        private List<string> reihenfolgeFrageIds;

        public Bueffeln.Model.FragenStatistikDetailModel Model { get; private set; }

        public FragenStatistikDetailViewModel()
        {
            this.InitCommands();

            this.Model = new Bueffeln.Model.FragenStatistikDetailModel();
            Bueffeln.Logic.FrageReihenfolgeHandler frageReihenfolgeHandler = new Bueffeln.Logic.FrageReihenfolgeHandler();
            frageReihenfolgeHandler.LoadFragen((string)null);
            reihenfolgeFrageIds = frageReihenfolgeHandler.GetFragenReihenfolge().Select(a => a.frage_id).ToList();

            // Unterkapitel takes precedence over Kapitel when both are set; with neither set, the
            // statistics for everything are fetched.
            if (Bueffeln.Connectoren.StatistikViewConnector.Unterkapitel != null)
            {
                statistikFragen = BueffelnHelper.GetService<IQueryAccess>(true).GetFragenStatistikDetail(Bueffeln.Connectoren.StatistikViewConnector.Unterkapitel);
            }
            else if (Bueffeln.Connectoren.StatistikViewConnector.Kapitel != null)
            {
                statistikFragen = BueffelnHelper.GetService<IQueryAccess>(true).GetFragenStatistikDetail(Bueffeln.Connectoren.StatistikViewConnector.Kapitel);
            }
            else
            {
                statistikFragen = BueffelnHelper.GetService<IQueryAccess>(true).GetFragenStatistikDetail();
            }

            this.Model.FragenList = new List<Bueffeln.Dtos.Database.FragenStatistikDetailItem>();

            // The order comes from the sequence, not from the query. Items missing from the
            // sequence are left out, and an id that repeats in the sequence adds its item again.
            foreach (var rf_id in reihenfolgeFrageIds)
            {
                var e = statistikFragen.FirstOrDefault(a => a.FrageId == rf_id);
                if (e != null)
                    this.Model.FragenList.Add(e);
            }
        }

        public ICommand TapCommand { get; set; }

        private void InitCommands()
        {
            this.TapCommand = new Xamarin.Forms.Command(TapEvent);
        }

        private void TapEvent(object obj)
        {
            // The command parameter is cast directly, so the tap must pass a
            // FragenStatistikDetailItem.
            var e = (Bueffeln.Dtos.Database.FragenStatistikDetailItem)obj;

            var Scores = BueffelnHelper.GetService<IScoreAccess>(true).GetAllScores(e.FrageId);

            if (Scores.Count > 0)
            {
                var calls = "";
                foreach (var score in Scores)
                {
                    // SaveTime counts seconds from the Unix epoch. The DateTime is created with
                    // Unspecified kind, which ToLocalTime treats as UTC, so SaveTime 86400 is
                    // 02.01.70 00:00 UTC before the local shift.
                    DateTime callTime = new DateTime(1970, 01, 01);
                    callTime = callTime.AddSeconds(score.SaveTime);
                    callTime = callTime.ToLocalTime();

                    string s1 = callTime.ToString("dd.MM.yy HH:mm", System.Globalization.CultureInfo.InvariantCulture);

                    // Only a ScoreVal of 1 shows as right; any other value shows as wrong.
                    var rightWrong = score.ScoreVal == 1 ? "richtig" : "falsch";

                    // Entries are separated by CRLF without a leading break, so the message has
                    // one line per saved score.
                    if (!string.IsNullOrEmpty(calls))
                        calls += "\r\n";
                    calls += s1 + " - " + rightWrong;
                }

                OverlayHelper.ShowMessagebox(Bueffeln.Dtos.Enums.MessageBoxType.Information, "Statistik zur Frage " + e.Nr, calls);
            }
            else
            {
                OverlayHelper.ShowMessagebox(Bueffeln.Dtos.Enums.MessageBoxType.Information, "Statistik zur Frage " + e.Nr, "Die Frage wurde noch nicht gelernt.\r\n");
            }
        }
    }
}

/*
 * Builds the statistics screen: a pie chart splitting the questions in scope into right, partly
 * right and wrong, and optionally a seven-day bar chart of daily values. The bar chart is anchored
 * on currentBarPosition, which the left and right commands move by a week at a time. SetBarDiagram
 * then clamps that position to the saved data, fills in missing days and rescales the axes. The
 * scope of the pie chart comes from the static connector.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.Dtos;
using Bueffeln.Menu;
using Bueffeln.Model;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
    public class StatistikViewModel
    {
        public StatistikModel Model { get; private set; }

        /// <summary>
        /// The last day of the visible bar window; it is null until the first call to
        /// SetBarDiagram.
        /// </summary>
        private DateTime? currentBarPosition;

        public StatistikViewModel()
        {
            InitCommands();

            Model = new StatistikModel();
            Model.CircleDiagramIsVisible = true;

            SetCircleDiagram();

            // The bar chart is built only when the connector does not ask for the pie chart alone.
            if (!StatistikViewConnector.ShowOnlyCircleDiagram)
            {
                SetBarDiagram();
            }
        }

        private void SetBarDiagram()
        {
            var firstTageswert = BueffelnHelper.GetService<ITageswertAccess>(true).GetFirstTageswert();
            var lastTageswert = BueffelnHelper.GetService<ITageswertAccess>(true).GetLastTageswert();

            // On the first call, or past the last saved day, the window snaps to end on the last
            // saved day, or on today if nothing is saved. If the window would start before the
            // first saved day, it moves to end six days after that day, but only when the saved
            // data spans more than a week.
            if (currentBarPosition == null || lastTageswert != null && currentBarPosition > lastTageswert.Savetime.UnixTimeStampToDateTime())
            {
                currentBarPosition = lastTageswert != null ? lastTageswert.Savetime.UnixTimeStampToDateTime() : DateTime.Now.Date;
            }
            else if (firstTageswert != null && currentBarPosition < firstTageswert.Savetime.UnixTimeStampToDateTime().AddDays(6))
            {
                if (lastTageswert.Savetime.UnixTimeStampToDateTime() > firstTageswert.Savetime.UnixTimeStampToDateTime().AddDays(6))
                {
                    currentBarPosition = firstTageswert.Savetime.UnixTimeStampToDateTime().AddDays(6);
                }
            }

            // Seeds the carry-forward value with the last score saved before the window, or 0 if
            // there is none.
            double score = BueffelnHelper.GetService<ITageswertAccess>(true).GetLastTageswertBefore(currentBarPosition.Value.AddDays(-7))?.Score ?? 0;

            var tageswerte = BueffelnHelper.GetService<ITageswertAccess>(true).GetTageswerte(currentBarPosition.Value.AddDays(-7), currentBarPosition.Value);

            // Fill the seven days ending at currentBarPosition; a missing day repeats the most
            // recent score seen, walking forwards from the oldest day.
            for (int i = 6; i >= 0; i--)
            {
                // Example: if day -6 holds score 5 and day -5 is missing, day -5 is added with
                // score 5. A later saved day then replaces the carried score.
                var tw = tageswerte.FirstOrDefault(a => a.Savetime.UnixTimeStampToDateTime() == currentBarPosition.Value.AddDays(i * -1));
                if (tw == null)
                {
                    tageswerte.Add(new Tageswert { Savetime = currentBarPosition.Value.AddDays(i * -1).ToUnixTimestamp(true), Score = score });
                }
                else
                {
                    score = tw.Score;
                }
            }

            // The added days were appended at the end, so the list is sorted by time to put the
            // bars in date order.
            tageswerte = tageswerte.OrderBy(a => a.Savetime).ToList();

            Model.BarRightButtonVisible = false;
            Model.BarLeftButtonVisible = false;

            if (lastTageswert != null)
            {
                // The right button appears while the window ends before the last saved day. The
                // left button appears while the window ends later than six days after the first
                // saved day.
                Model.BarRightButtonVisible = currentBarPosition < lastTageswert.Savetime.UnixTimeStampToDateTime();
                Model.BarLeftButtonVisible = currentBarPosition > firstTageswert.Savetime.UnixTimeStampToDateTime().AddDays(6);
            }

            int maxValue = 0;
            if (tageswerte.Count > 0)
            {
                maxValue = tageswerte.Max(a => a.Correct + a.False);
            }
            // The Y axis is rounded up to the next multiple of ten, with a floor of 10, and split
            // into five steps. For example, a maximum of 23 answers gives 30 with steps of 6, and
            // no answers gives 10 with steps of 2.
            maxValue = Math.Max(10, (int)Math.Ceiling((maxValue / 10d)) * 10);
            Model.YAxisMaxValue = maxValue;
            Model.YAxisSteps = maxValue / 5;

            Model.XAxisValues.Clear();
            for (int i = 0; i < tageswerte.Count; i++)
            {
                var tw = tageswerte[i];
                var date = tw.Savetime.UnixTimeStampToDateTime();
                // Each bar is numbered from 1 and labelled with a German weekday abbreviation and
                // a day.month date.
                Model.XAxisValues.Add(new BarDiagramData { Nr = i + 1, Correct = tw.Correct, Incorrect = tw.False, Score = tw.Score, Label1 = GetWeekday(date), Label2 = date.ToString("dd.MM.") });
            }
        }

        private string GetWeekday(DateTime date)
        {
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return "Mo";

                case DayOfWeek.Tuesday:
                    return "Di";

                case DayOfWeek.Wednesday:
                    return "Mi";

                case DayOfWeek.Thursday:
                    return "Do";

                case DayOfWeek.Friday:
                    return "Fr";

                case DayOfWeek.Saturday:
                    return "Sa";

                case DayOfWeek.Sunday:
                    return "So";

                default:
                    return "";
            }
        }

        private void SetCircleDiagram()
        {
            int anzahlFragen;
            FrageScore_Statistik fragenIndizes;
            // The scope is chosen by precedence: subchapter first, then chapter, then all
            // questions.
            if (StatistikViewConnector.Unterkapitel != null)
            {
                anzahlFragen = BueffelnHelper.GetService<IFrageAccess>(true).GetAnzahlFragen(StatistikViewConnector.Unterkapitel);
                fragenIndizes = BueffelnHelper.GetService<IQueryAccess>(true).GetCircleDiagramStatistik(StatistikViewConnector.Unterkapitel);
            }
            else if (StatistikViewConnector.Kapitel != null)
            {
                anzahlFragen = BueffelnHelper.GetService<IFrageAccess>(true).GetAnzahlFragen(StatistikViewConnector.Kapitel);
                fragenIndizes = BueffelnHelper.GetService<IQueryAccess>(true).GetCircleDiagramStatistik(StatistikViewConnector.Kapitel);
            }
            else
            {
                anzahlFragen = BueffelnHelper.GetService<IFrageAccess>(true).GetAnzahlFragen();
                fragenIndizes = BueffelnHelper.GetService<IQueryAccess>(true).GetCircleDiagramStatistik();
            }

            // Each share is a percentage of the questions in scope, capped at 100.
            float richtig = Math.Min(100, fragenIndizes.FragenCount_Richtig * 100f / anzahlFragen);
            float teilweise = Math.Min(100, fragenIndizes.FragenCount_TeilweiseRichtig * 100f / anzahlFragen);
            float falsch = Math.Min(100, fragenIndizes.FragenCount_Falsch * 100f / anzahlFragen);

            Model.CircleDiagramParts = new System.Collections.ObjectModel.ObservableCollection<CircleDiagramPart>();
            // Each segment starts where the previous ones end. For example, with 50 questions
            // split 20/10/5, the segments are 40% from 0, 20% from 40, and 10% from 60.
            Model.CircleDiagramParts.Add(new CircleDiagramPart() { Color = BueffelnHelper.GetStyle().Frage_RichtigBeantwortet, Percent = richtig, StartPercent = 0 });
            Model.CircleDiagramParts.Add(new CircleDiagramPart() { Color = BueffelnHelper.GetStyle().Frage_TeilweiseRichtigBeantwortet, Percent = teilweise, StartPercent = richtig });
            Model.CircleDiagramParts.Add(new CircleDiagramPart() { Color = BueffelnHelper.GetStyle().Frage_FalschBeantwortet, Percent = falsch, StartPercent = teilweise + richtig });

        }

        public ICommand BarLeftButtonClickedCommand { get; set; }
        public ICommand BarRightButtonClickedCommand { get; set; }

        public ICommand ShowAusfuehrlicheFragenStatistikCommand { get; set; }

        public ICommand SwapDiagramCommand { get; set; }

        private void InitCommands()
        {
            this.BarLeftButtonClickedCommand = new Command(BarLeftButtonClickedEvent);
            this.BarRightButtonClickedCommand = new Command(BarRightButtonClickedEvent);
            this.ShowAusfuehrlicheFragenStatistikCommand = new Command(ShowAusfuehrlicheFragenStatistikEvent);
        }

        private void ShowAusfuehrlicheFragenStatistikEvent(object obj)
        {
            MenuHelper.ThrowMenuItemCalledEvent("FragenStatistikDetailView", "Ausführliche Fragenstatistik", false);
        }

        private void BarLeftButtonClickedEvent(object obj)
        {
            // Moves the window back one week; SetBarDiagram then clamps the position again if it
            // falls before the saved data.
            currentBarPosition = currentBarPosition.Value.AddDays(-7);
            SetBarDiagram();
        }

        private void BarRightButtonClickedEvent(object obj)
        {
            currentBarPosition = currentBarPosition.Value.AddDays(7);
            SetBarDiagram();
        }
    }
}

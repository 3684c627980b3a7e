/*
 * Builds an exam screen from two panels stacked in one grid. The first is a question panel with a
 * time bar, an answered-questions bar and a question area. The second is a list of the exam's
 * questions that slides in over it. Both panels bind to one PruefungViewModel set as the binding
 * context. The running state read from IPruefungsModusHandler decides the row heights and whether
 * the list is shown after a resize. The list's tap action and the ShowMenu and BackAction
 * connector callbacks all lead to TranslateToFrage or TranslateToMenu, which slide both panels
 * horizontally together over 150 ms.
 */
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.Dtos.Database;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Device = Xamarin.Forms.Device;

namespace Bueffeln.Views
{
    /// <summary>
    /// The constructor calls the virtual SetContent, so an override runs before a subclass's own
    /// constructor body and cannot rely on fields that body sets.
    /// </summary>
    public class PruefungView : ViewBase
    {
        /// <summary>
        /// Question panel: it sits at TranslationX 0 when shown and moves to minus Width while the
        /// list is shown.
        /// </summary>
        private Grid pruefungView;
        /// <summary>
        /// Question list: it is parked at TranslationX equal to Width and hidden whenever the
        /// question panel is shown.
        /// </summary>
        private PruefungFragenView pruefungFragenView;


        /// <summary>
        /// Read once in SetContent. When true, the bar rows get height and a resize leaves the
        /// question panel in front. When false, those rows collapse to 0 and each resize slides the
        /// list in.
        /// </summary>
        protected bool isPruefungRunning;

        public PruefungView() : base()
        {

            this.SetContent();

        }

        /// <summary>
        /// Liefert die <see cref="ViewModel.PruefungViewModel"/> für die Ansicht.
        /// </summary>
        /// <returns></returns>
        protected virtual ViewModel.PruefungViewModel GetPruefungViewModel()
        {

            return new ViewModel.PruefungViewModel();

        }


        /// <summary>
        /// Setzt den Seiteninhalt.
        /// </summary>
        protected virtual void SetContent()
        {

            SetHeaderContent();

            var viewModel = GetPruefungViewModel();

            // This must be read before GetPruefungView and GetPruefungFragenView, which size rows
            // and build the list from it.
            isPruefungRunning = BueffelnHelper.GetService<IPruefungsModusHandler>(true).IsPruefungRunning;
            // Outside a running exam, each question's active background colour is reset to its
            // default colour.
            if (!isPruefungRunning)
                viewModel.Model.Pruefungsfragen.ToList().ForEach(x => x.ActiveListViewItemBackgroundColor = x.DefaultListViewItemBackgroundColor);

            // Children added to the grid inherit this binding context, and their "Model.*" binding
            // paths resolve against it.
            this.BindingContext = viewModel;

            this.BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;

            var grid = new Grid()
            {
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
            };

            pruefungView = GetPruefungView();
            grid.Children.Add(pruefungView);

            FrageViewModelConnector.BackAction = () => this.BackAction();

            // Added after the question panel, so it is drawn above it where the two overlap.
            pruefungFragenView = GetPruefungFragenView(this.isPruefungRunning);
            grid.Children.Add(pruefungFragenView);

            this.Content = grid;


        }

        /// <summary>
        /// Every resize resets both panels: the list is hidden off-screen to the right at the new
        /// width, and the question panel goes back to 0. Only outside a running exam is the list
        /// then slid in. For example, at Width 400 the list waits at X 400 until TranslateToMenu
        /// moves it to 0 and the question panel to -400.
        /// </summary>
        protected override void OnSizeChanged(object sender, EventArgs e)
        {
            pruefungFragenView.TranslationX = Width;
            pruefungFragenView.IsVisible = false;
            pruefungView.TranslationX = 0;

            if (!isPruefungRunning)
                TranslateToMenu();
        }

        /// <summary>
        /// Liefert das View für den Prüfungsbereich.
        /// </summary>
        /// <returns></returns>
        protected virtual Grid GetPruefungView()
        {
            // Rows 1 and 3 hold the timer and answered bars, rows 0, 2 and 4 are 5-unit gaps, and
            // row 5 takes the remaining height for the question. Outside a running exam rows 0 to
            // 4 are 0 high, so only the question area shows.
            var result = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,

                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(isPruefungRunning ? 5 : 0)},
                    new RowDefinition {Height = new GridLength(isPruefungRunning ? 30 : 0)},
                    new RowDefinition {Height = new GridLength(isPruefungRunning ? 5 : 0)},
                    new RowDefinition {Height = new GridLength(isPruefungRunning ? 30 : 0)},
                    new RowDefinition {Height = new GridLength(isPruefungRunning ? 5 : 0)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                            },

                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },

                RowSpacing = 0,
            };

            // StartPoint keeps its default (0,0) and EndPoint is (1,0), so the gradient runs
            // horizontally from VerlaufEnd on the left to VerlaufStart on the right.
            var timerRahmenBrush = new LinearGradientBrush
            {
                EndPoint = new Point(1, 0),
                GradientStops = new GradientStopCollection
                {
                    new GradientStop { Color = BueffelnHelper.GetStyle().VerlaufEnd, Offset = 0.0f },
                    new GradientStop { Color = BueffelnHelper.GetStyle().VerlaufMitte,  Offset = 0.5f },
                    new GradientStop { Color = BueffelnHelper.GetStyle().VerlaufStart,  Offset = 1.0f },
                }
            };

            var timerRahmen = new BoxView
            {
                Background = timerRahmenBrush,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // OneWayToSource pushes the frame's laid-out width into Model.TimerWidth, so the view
            // model receives the full bar width.
            timerRahmen.SetBinding(VisualElement.WidthProperty, "Model.TimerWidth", BindingMode.OneWayToSource);
            result.Children.Add(timerRahmen, 0, 1);


            // Drawn over the gradient from the left edge. Its width follows
            // Model.TimerPercentWidth, so as that value changes the overlay covers more or less of
            // the gradient.
            var timerInaktiv = new BoxView
            {
                BackgroundColor = BueffelnHelper.GetStyle().Pruefung_Zeitleiste_Inaktiv_Background,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
            };
            timerInaktiv.SetBinding(VisualElement.WidthRequestProperty, "Model.TimerPercentWidth", BindingMode.OneWay);
            result.Children.Add(timerInaktiv, 0, 1);


            var timerText = new Label
            {
                FontSize = Fonts.SmallFontSize,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = BueffelnHelper.GetStyle().DefaultTextColorLight,
            };
            timerText.SetBinding(Label.TextProperty, "Model.Timer");
            result.Children.Add(timerText, 0, 1);




            var beantwortetRahmen = new BoxView
            {
                BackgroundColor = BueffelnHelper.GetStyle().Pruefung_Zeitleiste_Inaktiv_Background,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // Uses the same measuring pattern as the timer bar. The frame reports its width to
            // Model.BeantwortetWidth, and the fill's WidthRequest follows
            // Model.BeantworteteFragenProzent.
            beantwortetRahmen.SetBinding(VisualElement.WidthProperty, "Model.BeantwortetWidth", BindingMode.OneWayToSource);
            result.Children.Add(beantwortetRahmen, 0, 3);

            var beantwortetFortschritt = new BoxView
            {
                Background = BueffelnHelper.GetStyle().ProgressBar,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
            };
            beantwortetFortschritt.SetBinding(VisualElement.WidthRequestProperty, "Model.BeantworteteFragenProzent", BindingMode.OneWay);
            result.Children.Add(beantwortetFortschritt, 0, 3);


            var beantwortetText = new Label
            {
                FontSize = Fonts.SmallFontSize,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = BueffelnHelper.GetStyle().DefaultTextColorLight,
            };
            beantwortetText.SetBinding(Label.TextProperty, "Model.BeantworteteFragenText");
            result.Children.Add(beantwortetText, 0, 3);

            // Area for the Frage and Antworten
            var frageView = new ContentViewSelector(canSelectProgramm: false, canSelectCategory: false) { Key = "FrageView" };
            // The slide to the list is posted to the main thread, because view properties and
            // animations must be changed there.
            FrageViewModelConnector.ShowMenu = () => Device.BeginInvokeOnMainThread(() => TranslateToMenu());
            result.Children.Add(frageView, 0, 5);

            return result;
        }

        private PruefungFragenView GetPruefungFragenView(bool isPruefungRunning)
        {

            var result = new PruefungFragenView(isPruefungRunning);
            result.SetBinding(PruefungFragenView.ListViewItemsProperty, "Model.Pruefungsfragen");
            result.TapAction = (frage) => MenuListView_ItemTapped(frage);
            return result;
        }

        /// <summary>
        /// This is async void because it serves as the list's tap callback. It first passes the
        /// tapped question to ChangeToFrageAction (skipped when that is not set), then slides back
        /// to the question panel.
        /// </summary>
        private async void MenuListView_ItemTapped(Frage_Key item)
        {
            PruefungViewConnector.ChangeToFrageAction?.Invoke(item);
            await this.TranslateToFrage();
        }

        /// <summary>
        /// Hides the base BackAction with new, so only calls made through a PruefungView reference
        /// reach it. It returns false when it handled the back step itself: during an exam an open
        /// list slides back to the question, and outside one the question slides back to the list.
        /// It returns true in the other two cases, leaving the step to the caller.
        /// </summary>
        public new bool BackAction()
        {
            if (pruefungFragenView.IsVisible && this.isPruefungRunning)
            {
                TranslateToFrage();
                return false;
            }
            else if (!pruefungFragenView.IsVisible && !this.isPruefungRunning)
            {
                TranslateToMenu();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both slides run in parallel. The list is hidden only after they finish, so it stays
        /// visible while sliding out to the right.
        /// </summary>
        private async Task TranslateToFrage()
        {
            this.GetMenuHeaderContent().HeaderText = BueffelnHelper.Translate("PruefungView");

            await Task.WhenAll(
                pruefungFragenView.TranslateTo(this.Width, 0, length: 150),
                pruefungView.TranslateTo(0, 0, length: 150)
                );

            pruefungFragenView.IsVisible = false;
        }

        private async Task TranslateToMenu()
        {
            // Finds the first question whose current background differs from its active colour and
            // scrolls the list to it before showing the list. Nothing is scrolled when no question
            // differs.
            var pruefung = BueffelnHelper.GetService<IPruefungsModusHandler>(true).GetPruefungsfragen().FirstOrDefault(a => a.ListViewItemBackgroundColor != a.ActiveListViewItemBackgroundColor);

            if (pruefung != null)
            {
                await pruefungFragenView.ScrollToAsync(pruefung);
            }

            this.GetMenuHeaderContent().HeaderText = BueffelnHelper.Translate("Pruefungsfragen");

            // Made visible before the animation starts, so the list is seen sliding in from the
            // right.
            pruefungFragenView.IsVisible = true;
            await Task.WhenAll(
                pruefungView.TranslateTo(-this.Width, 0, length: 150),
                pruefungFragenView.TranslateTo(0, 0, length: 150)
                );
        }

        protected virtual void SetHeaderContent()
        {
            GetMenuHeaderContent().MenuType = MenuType.Pruefung;
        }
    }
}

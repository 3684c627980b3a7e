/*
 * Lets test and screenshot automation drive the UI. It can navigate by raising menu events, open
 * or close the menu, set connector state, start and end exams, show messages and save screenshots.
 * The FrageView helpers clear the current question, reload the question order and set the question
 * handler to standard mode before navigating. Two of them first auto-answer the next question
 * correctly or wrongly, then reset the list's next position.
 */
using System.Threading.Tasks;
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Menu;
using Bueffeln.Model;
using Bueffeln.ViewModel;
using Xamarin.Forms;

namespace Bueffeln.GuiServices
{
    public class GuiDebugHelper : IGuiDebugHelper
    {
        public GuiDebugHelper()
        {
            // Screenshot mode is off until a caller sets it.
            IsScreenshotMode = false;
        }

        public bool IsScreenshotMode
        {
            get; set;
        }

        public void NavigateTo(string viewKey)
        {
            MenuHelper.ThrowMenuItemCalledEvent(viewKey);
        }

        public void OpenMenu()
        {
            MenuHelper.ThrowMenuButtonCalledEvent();
        }

        public void CloseMenu()
        {
            MenuHelper.ThrowHideMenuCalledEvent();
        }

        public VisualElement ScreenshotElement { get; set; }

        public void SaveScreenshot(string fileName)
        {
            // Captures ScreenshotElement when one is set, else the application's main page.
            BueffelnHelper.GetService<IScreenshotHandler>().SaveScreenshot(this.ScreenshotElement ?? Application.Current.MainPage, fileName);
        }

        public void FrageViewOeffnen()
        {
            FrageModel.CurrentFrageModel = null;
            BueffelnHelper.GetService<IFrageReihenfolgeHandler>().LoadFragen();
            BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Standard;
            MenuHelper.ThrowMenuItemCalledEvent("FrageView");
        }
        
        public void FrageViewMitRichtigBeantwortetenUndFrageOeffnen()
        {
            FrageModel.CurrentFrageModel = null;
            BueffelnHelper.GetService<IFrageReihenfolgeHandler>().LoadFragen();
            // Only the state part of GetNextFrage's tuple is used. It is answered correctly, then
            // the list position is reset before navigation.
            FrageState frageState = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetNextFrage().Item1;
            BueffelnHelper.GetService<IFrageStateHandler>().AutoSetAnswerAndResolve(frageState, true);
            BueffelnHelper.GetService<IFrageReihenfolgeHandler>().ResetFragenListeNextPosition();
            BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Standard;
            MenuHelper.ThrowMenuItemCalledEvent("FrageView");
        }

        public void FrageViewMitFalschBeantwortetenUndFrageOeffnen()
        {
            FrageModel.CurrentFrageModel = null;
            BueffelnHelper.GetService<IFrageReihenfolgeHandler>().LoadFragen();
            FrageState frageState = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetNextFrage().Item1;
            // Same sequence as above, but the question is resolved as answered wrongly.
            BueffelnHelper.GetService<IFrageStateHandler>().AutoSetAnswerAndResolve(frageState, false);
            BueffelnHelper.GetService<IFrageReihenfolgeHandler>().ResetFragenListeNextPosition();
            BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Standard;
            MenuHelper.ThrowMenuItemCalledEvent("FrageView");
        }

        public void PruefungStarten()
        {
            // A new exam mode view model is built just to run its start command with the result
            // hidden; the command is skipped if null.
            var vm = new PruefungsModusViewModel();
            vm.Model.IsErgebnisVisible = false;

            vm.StartCommand?.Execute(null);
        }

        public void PruefungBeenden()
        {
            // Passes false to the registered end action, whereas the back button passes true;
            // nothing happens when no action is registered.
            PruefungViewModelConnector.PruefungBeendenAction?.Invoke(false);
        }

        public void SucheView_GemerkteFragenOeffnen()
        {
            SucheViewModelConnector.GemerkteFragenOeffnen?.Invoke();
        }

        public void ShowMessage(string text)
        {
            OverlayHelper.ShowMessagebox(MessageBoxType.Custom, "Info", text);
        }

        public void SetCalledFrom(string viewKey, CalledFrom calledFrom)
        {
            CalledFromConnector.SetCalledFrom(viewKey, calledFrom);
        }

        public void SetThemaViewConnector_ThemaId(string themaId)
        {
            ThemaViewConnector.ThemaId = themaId;
        }

        public async Task DownloadDb()
        {
            // Awaits the download action registered on ThemaViewConnector for screenshot mode.
            await ThemaViewConnector.ScreenshotMode_DownloadDbAction?.Invoke();
        }

        public Page GetMainPage()
        {
            return Application.Current.MainPage;
        }
    }
}

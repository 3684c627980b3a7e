/*
 * Declares GUI debug actions: screenshot mode with a target element, navigation by view key, menu
 * control, opening Frage and Pruefung views in preset states, messages, caller and thema settings,
 * and a database download.
 */
using Xamarin.Forms;

namespace Bueffeln
{
    public interface IGuiDebugHelper
    {
        bool IsScreenshotMode {get; set;}
        void NavigateTo(string viewKey);
        void OpenMenu();
        void CloseMenu();
        /// <summary>
        /// The element is held as a Xamarin.Forms VisualElement; SaveScreenshot takes a file name.
        /// </summary>
        VisualElement ScreenshotElement { get; set; }
        void SaveScreenshot(string fileName);
        Page GetMainPage();
        void FrageViewOeffnen();
        void FrageViewMitRichtigBeantwortetenUndFrageOeffnen();
        void FrageViewMitFalschBeantwortetenUndFrageOeffnen();
        void PruefungStarten();
        void PruefungBeenden();
        void SucheView_GemerkteFragenOeffnen();
        void ShowMessage(string text);
        /// <summary>
        /// Records the CalledFrom value for the view named by viewKey.
        /// </summary>
        void SetCalledFrom(string viewKey, CalledFrom calledFrom);
        void SetThemaViewConnector_ThemaId(string themaId);
        /// <summary>
        /// The download is asynchronous and returns a Task.
        /// </summary>
        System.Threading.Tasks.Task DownloadDb();
    }
}

/*
 * Captures a Xamarin.Forms VisualElement either as a byte array or saved under a file name.
 */
using Xamarin.Forms;

namespace Bueffeln
{
    public interface IScreenshotHandler
    {
        void SaveScreenshot(VisualElement view, string fileName);
        byte[] TakeScreenshot(VisualElement view);
    }
}

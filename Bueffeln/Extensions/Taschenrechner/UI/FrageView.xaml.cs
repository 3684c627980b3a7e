/*
 * Question view whose extension call ignores its data and asks for the "TaschenrechnerView"
 * overlay.
 */
using Xamarin.Forms;

namespace Bueffeln.Extensions.Taschenrechner.UI
{
    public class FrageView : Bueffeln.Views.FrageView
    {
        protected override void CallExtensionMethod(string data)
        {
            Bueffeln.OverlayHelper.ThrowShowOverlayCalledEvent("TaschenrechnerView");
        }
    }
}

/*
 * Creates a Xamarin.Forms ContentView without any input.
 */
using Xamarin.Forms;

namespace Bueffeln.Interfaces.GUI
{
    public interface IViewFactory
    {
        ContentView CreateView();
    }
}

/*
 * An Image subclass that adds no behaviour and is constructed exactly like a plain Image.
 */
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class BueffelnImage : Image
    {
        public BueffelnImage()
        {
        }
    }
}

/*
 * Declares measuring an image byte array and returning its Size.
 */
using Xamarin.Forms;

namespace Bueffeln
{
    public interface IImageMeter
    {
        Size GetImageSize(byte[] image);
    }
}

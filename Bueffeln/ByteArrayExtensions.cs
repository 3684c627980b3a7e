/*
 * Byte array helpers that wrap the bytes in a MemoryStream, in an image source, or decode them as
 * a UTF-8 string.
 */
using System.IO;
using System.Text;

using Xamarin.Forms;

namespace Bueffeln
{
    public static class ByteArrayExtensions
    {
        public static ImageSource ToImageSource(this byte[] image)
        {
            // The lambda opens a fresh stream over the array on each call, so the source can be
            // read again.
            return ImageSource.FromStream(() => image.ToStream());
        }

        public static Stream ToStream(this byte[] array)
        {
            return new MemoryStream(array);
        }

        public static string ConvertToString(this byte[] array)
        {
            return Encoding.UTF8.GetString(array, 0, array.Length);
        }
    }
}

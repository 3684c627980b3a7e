/*
 * Copies a stream's content into a byte array or into an image source; both return null for a null
 * stream.
 */
using System;
using System.IO;

using Xamarin.Forms;

namespace Bueffeln
{
    public static class StreamExtension
	{
        public static byte[] ToByteArray(this Stream stream)
        {
            if (stream != null)
            {
                using (var memoryStream = new MemoryStream())
                {
                    // Rewinds first so the whole stream is copied no matter where it was read to;
                    // a stream that cannot seek throws here.
                    stream.Position = 0;
                    stream.CopyTo(memoryStream);
                    // ToArray returns only the written bytes, not the MemoryStream's spare
                    // capacity.
                    return memoryStream.ToArray();
                }
            }
            else
            {
                return null;
            } 
        }

        /// <summary>
        /// Unlike ToByteArray, this does not rewind, so bytes already read from the stream are left
        /// out.
        /// </summary>
        public static ImageSource ToImageSource(this Stream stream)
        {
            if (stream != null)
            {
                // The content is copied once, from the current position, and each call gets
                // its own stream over that copy.
                var memoryStream = new MemoryStream();
                stream.CopyTo(memoryStream);
                // The array goes to the byte array ToImageSource, whose factory opens a new stream
                // over it on every load.
                return memoryStream.ToArray().ToImageSource();
            } 

            return null;
        }
    }
}

/*
 * Declares unzipping a file at a given path, returning a string.
 */
using System.IO.Compression;

namespace Bueffeln
{
    public interface IGZipFileHandler
    {
        string Unzip(string zipFilePath);
    }
}

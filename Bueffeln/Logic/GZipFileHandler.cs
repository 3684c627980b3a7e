/*
 * Decompresses a gzip file into a sibling file with the same base name and a .txt extension, first
 * removing any earlier output, and returns the output path.
 */
using System.IO.Compression;
using System.IO;
using SQLite;
using Xamarin.Forms;
using Bueffeln.Dtos.Enums;
using Bueffeln.Interfaces;

namespace Bueffeln.Logic
{
    public class GZipFileHandler : IGZipFileHandler
    {
        public string Unzip(string zipFilePath)
        {
            // Example: a/b/data.gz gives a/b/data.txt.
            string sqlitePath = Path.Combine(Path.GetDirectoryName(zipFilePath), Path.GetFileNameWithoutExtension(zipFilePath) + ".txt");

            // Falls Datei schon vorhanden: löschen
            BueffelnHelper.GetService<IFileHandler>().Delete(Path.GetFileName(sqlitePath), DirectoryMode.PersonalAppFolder);

            using (Stream inputStream = BueffelnHelper.GetService<IFileHandler>().GetFileStream(zipFilePath))
            using (GZipStream gZipStream = new GZipStream(inputStream, CompressionMode.Decompress))
            using (Stream db = BueffelnHelper.GetService<IFileHandler>().GetFileStream(sqlitePath))
            {
                gZipStream.CopyTo(db);
            }
            return sqlitePath;
        }
    }
}

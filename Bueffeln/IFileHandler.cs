/*
 * Declares file storage for text, streams and raw bytes, plus folder lookups and opening a file
 * stream. Each call that takes a DirectoryMode resolves its file against that mode, which defaults
 * to Database.
 */
using System.IO;
using System.Threading.Tasks;

namespace Bueffeln
{
    public interface IFileHandler
    {
        Task SaveTextAsync(string filename, string text, DirectoryMode mode = DirectoryMode.Database);

        Task SaveStreamAsync(string filename, Stream source, DirectoryMode mode = DirectoryMode.Database);


        Task<string> LoadTextAsync(string filename, DirectoryMode mode = DirectoryMode.Database);

        bool Exists(string filename, DirectoryMode mode = DirectoryMode.Database);

        void Delete(string filename, DirectoryMode mode = DirectoryMode.Database);

        /// <summary>
        /// Copy takes a target folder rather than a full target file path.
        /// </summary>
        void Copy(string sourcefilename, string targetFolder, DirectoryMode mode = DirectoryMode.Database);

        string GetDbFolderInfo();

        /// <summary>
        /// With no argument, this returns the folder for DirectoryMode.Database.
        /// </summary>
        string GetPath(DirectoryMode mode = DirectoryMode.Database);

        string[] GetFiles();

        /// <summary>
        /// Existing files are kept unless overrideOldFile is true; a string is returned.
        /// </summary>
        string WriteFileToCache(string fileName, byte[] data, bool overrideOldFile = false);

        string GetPersonalAppFolder();
        string GetDownloadFolder();

        /// <summary>
        /// Takes a path directly, with no DirectoryMode.
        /// </summary>
        Stream GetFileStream(string path);
    }
}

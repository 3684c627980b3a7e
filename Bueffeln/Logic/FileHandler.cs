using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Bueffeln.Logic
{
    /// <summary>
    /// Files of the app in its data folder. All modes share that folder (the database, its
    /// download marker and the downloaded catalogue are looked up there under several modes), only
    /// Download is a sub folder of its own, so a copy "to the download folder" never hits itself.
    /// </summary>
    public class FileHandler : IFileHandler
    {
        private static string appDataFolder;

        /// <summary>
        /// The data folder; a host or test may set it. Unset, it is BUEFFELN_APPDATA or a folder
        /// "Bueffeln" in the user's local application data.
        /// </summary>
        public static string AppDataFolder
        {
            get
            {
                if (string.IsNullOrEmpty(appDataFolder))
                {
                    appDataFolder = Environment.GetEnvironmentVariable("BUEFFELN_APPDATA");
                    if (string.IsNullOrEmpty(appDataFolder))
                    {
                        appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Bueffeln");
                    }
                }
                return appDataFolder;
            }
            set { appDataFolder = value; }
        }

        public string GetPath(DirectoryMode mode = DirectoryMode.Database)
        {
            var path = mode == DirectoryMode.Download ? Path.Combine(AppDataFolder, "Download") : AppDataFolder;
            Directory.CreateDirectory(path);
            return path;
        }

        public async Task SaveTextAsync(string filename, string text, DirectoryMode mode = DirectoryMode.Database)
        {
            await File.WriteAllTextAsync(Path.Combine(GetPath(mode), filename), text);
        }

        public async Task SaveStreamAsync(string filename, Stream source, DirectoryMode mode = DirectoryMode.Database)
        {
            using (var target = new FileStream(Path.Combine(GetPath(mode), filename), FileMode.Create, FileAccess.Write))
            {
                await source.CopyToAsync(target);
            }
        }

        public async Task<string> LoadTextAsync(string filename, DirectoryMode mode = DirectoryMode.Database)
        {
            return await File.ReadAllTextAsync(Path.Combine(GetPath(mode), filename));
        }

        public bool Exists(string filename, DirectoryMode mode = DirectoryMode.Database)
        {
            return File.Exists(Path.Combine(GetPath(mode), filename));
        }

        public void Delete(string filename, DirectoryMode mode = DirectoryMode.Database)
        {
            var path = Path.Combine(GetPath(mode), filename);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public void Copy(string sourcefilename, string targetFolder, DirectoryMode mode = DirectoryMode.Database)
        {
            Directory.CreateDirectory(targetFolder);
            File.Copy(Path.Combine(GetPath(mode), sourcefilename), Path.Combine(targetFolder, Path.GetFileName(sourcefilename)), true);
        }

        public string GetDbFolderInfo()
        {
            var path = GetPath();
            return path + Environment.NewLine + string.Join(Environment.NewLine, new DirectoryInfo(path).GetFiles().Select(a => a.Name + ": " + a.Length + " Bytes"));
        }

        public string[] GetFiles()
        {
            return Directory.GetFiles(GetPath());
        }

        public string WriteFileToCache(string fileName, byte[] data, bool overrideOldFile = false)
        {
            var cacheFolder = Path.Combine(AppDataFolder, "Cache");
            Directory.CreateDirectory(cacheFolder);
            var path = Path.Combine(cacheFolder, fileName);
            if (overrideOldFile || !File.Exists(path))
            {
                File.WriteAllBytes(path, data);
            }
            return path;
        }

        public string GetPersonalAppFolder()
        {
            return GetPath(DirectoryMode.PersonalAppFolder);
        }

        public string GetDownloadFolder()
        {
            return GetPath(DirectoryMode.Download);
        }

        /// <summary>
        /// Opens the file for reading and writing, creating it when missing; callers append (a
        /// resumed download) or read (an archive to unpack).
        /// </summary>
        public Stream GetFileStream(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
        }
    }
}

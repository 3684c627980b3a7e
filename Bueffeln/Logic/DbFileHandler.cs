/*
 * Manages the SQLite database file as a whole, without running queries of its own. The file name
 * comes from IConfigurationHandler.GetDbName. InitDatabase first removes a file that exists but
 * holds no thema and no scores, or has no tables. When no file is present, it has ISQLite copy a
 * database for merging and reports the outcome to the caller's callback.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SQLite;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Interfaces;

namespace Bueffeln.Logic
{
    /// <summary>zentrale Stelle, Handler zur Steuerung der einfachen DB-Interaktion (Datei auf Container-Ebene, also noch keine SQL-Funktionen)</summary>
    public class DbFileHandler : IDbFileHandler
    {
        public async Task CopyDbToFileSystemAsync()
        {
            var fileHandler = BueffelnHelper.GetService<IFileHandler>();
            var dbName = BueffelnHelper.GetService<IConfigurationHandler>().GetDbName();

            // An existing file is left untouched, and only a missing file is filled from the
            // embedded resource. The input stream is disposed after the awaited save completes.
            if (!fileHandler.Exists(dbName))
            {
                string onlineDbFileName = "Bueffeln.Config.Fragenkatalog.sqlite";

                using (Stream inputStream = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadResourceStreamFromConfig(onlineDbFileName))
                    await fileHandler.SaveStreamAsync(dbName, inputStream);
            }
        }

        public bool DatabaseExists()
        {
            var fileHandler = BueffelnHelper.GetService<IFileHandler>();
            var dbName = BueffelnHelper.GetService<IConfigurationHandler>().GetDbName();

            return fileHandler.Exists(dbName);
        }

        public void InitDatabase(Action<CopyDatabaseForMergeResult> actionAfterInitDatabase)
        {
            IFileHandler handler = BueffelnHelper.GetService<IFileHandler>();

            string dbLocalStorageFileName = BueffelnHelper.GetService<IConfigurationHandler>().GetDbName();

            #region falls die lokale Datenbankvorhanden ist, aber keinen Inhalt / Themen hat, diese aus sicherheitsgründen neu einspielen)
            try
            {
                // A file with no thema and zero scores counts as empty. The connection is closed
                // before deleting, so the file is not removed under an open connection.
                if (handler.Exists(dbLocalStorageFileName) && BueffelnHelper.GetService<IThemaAccess>().HasThema() == false && BueffelnHelper.GetService<IScoreAccess>().GetScoreCount() == 0)
                {
                    BueffelnHelper.GetService<IDatabaseAccess>().CloseDbConnection();
                    handler.Delete(dbLocalStorageFileName);
                }
            }
            catch (SQLiteException ex)
            {
                // A file lacking the queried tables is deleted the same way; any other
                // SQLiteException is swallowed and the file is kept.
                if (ex.Message.Contains("no such table:")) //db exists but has no tables
                {
                    BueffelnHelper.GetService<IDatabaseAccess>().CloseDbConnection();
                    handler.Delete(dbLocalStorageFileName);
                }
            }
            #endregion

            if (!handler.Exists(dbLocalStorageFileName))
            {
                BueffelnHelper.GetService<ISQLite>().CopyDatabaseForMerge((result) =>
                {
                    // A copy that succeeded but still has no thema is deleted and reported as
                    // NotSuccess, so the callback never receives Success for a database without
                    // themas.
                    if ((result == CopyDatabaseForMergeResult.Success) && BueffelnHelper.GetService<IThemaAccess>().HasThema() == false)
                    {
                        BueffelnHelper.GetService<IDatabaseAccess>().CloseDbConnection();
                        handler.Delete(dbLocalStorageFileName);
                        result = CopyDatabaseForMergeResult.NotSuccess;
                    }

                    if (actionAfterInitDatabase != null)
                        actionAfterInitDatabase(result);
                });
            }
            else
            {
                // The file already exists, so Success is reported without copying; a null callback
                // is allowed on both paths.
                if (actionAfterInitDatabase != null)
                    actionAfterInitDatabase(CopyDatabaseForMergeResult.Success);
            }
        }
    }
}

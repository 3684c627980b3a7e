// Stands in for Bueffeln.Droid's SQLite (SqLite.cs): the database files lie in the app folder given to PlatformInit.Init
// (the phone's personal folder); the first catalogue is copied from the embedded Fragenkatalog.sqlite.
using SQLite;
using System;
using System.IO;
using System.Threading.Tasks;
using Bueffeln.Dtos.Enums;

namespace Bueffeln.Platform
{
    public class SQLite : ISQLite
    {
        public SQLiteConnection GetConnection(string dbname = null)
        {
            var path = GetLocation(dbname);
            return new SQLiteConnection(path);
        }

        public string GetLocation(string dbname = null)
        {
            return Path.Combine(PlatformInit.AppDataFolder, string.IsNullOrEmpty(dbname) ? BueffelnHelper.GetService<IConfigurationHandler>().GetDbName() : dbname);
        }

        public void CopyDatabaseForMerge(Action<CopyDatabaseForMergeResult> actionAfterCopy)
        {
            // As on the phone: blocks until the embedded catalogue is copied, then reports the result;
            // a copy that cannot be written (no room, no access) reports Failed.
            try
            {
                Task.Run(async () => await BueffelnHelper.GetService<IDbFileHandler>().CopyDbToFileSystemAsync()).Wait();
            }
            catch (AggregateException ex)
            {
                PlatformInit.Record("database copy failed: " + ex.InnerException?.Message);
                actionAfterCopy(CopyDatabaseForMergeResult.Failed);
                return;
            }
            actionAfterCopy(CopyDatabaseForMergeResult.Success);
        }
    }
}

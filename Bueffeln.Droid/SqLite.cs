/*
 * Opens SQLite connections to database files in the app's personal folder, using the configured
 * database name when none is given.
 */
using Bueffeln.Droid;
using SQLite;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Bueffeln.Droid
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
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(path, string.IsNullOrEmpty(dbname) ? BueffelnHelper.GetService<IConfigurationHandler>().GetDbName() : dbname);
        }

        public void CopyDatabaseForMerge(Action<Dtos.Enums.CopyDatabaseForMergeResult> actionAfterCopy)
        {
            // Blocks until the async copy finishes; if it throws, Wait raises an
            // AggregateException and the callback is not invoked, otherwise it gets Ok.
            Task.Run(async () => await BueffelnHelper.GetService<IDbFileHandler>().CopyDbToFileSystemAsync()).Wait();
            actionAfterCopy(Dtos.Enums.CopyDatabaseForMergeResult.Ok);
        }
    }
}

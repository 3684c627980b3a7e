/*
 * Declares copying the database to the file system, checking that it exists, and initializing it
 * with a callback that receives a CopyDatabaseForMergeResult.
 */
using Bueffeln.Dtos.Enums;
using System;
using System.Threading.Tasks;

namespace Bueffeln
{
    public interface IDbFileHandler
    {
        Task CopyDbToFileSystemAsync();
        void InitDatabase(Action<CopyDatabaseForMergeResult> actionAfterInitDatabase);
        bool DatabaseExists();
    }
}

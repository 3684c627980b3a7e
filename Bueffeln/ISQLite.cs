/*
 * Supplies SQLite connections and database locations by name, where both name parameters default
 * to null.
 */
using Bueffeln.Dtos.Enums;
using SQLite;
using System;

namespace Bueffeln
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection(string dbname = null);
        string GetLocation(string dbname = null);

        /// <summary>
        /// Reports its outcome through the callback as a CopyDatabaseForMergeResult, not through a
        /// return value.
        /// </summary>
        void CopyDatabaseForMerge(Action<CopyDatabaseForMergeResult> actionAfterCopy);
    }
}

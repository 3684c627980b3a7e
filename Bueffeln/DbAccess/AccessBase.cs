/*
 * Gives the data-access classes one shared SQLite connection and a set of protected wrappers
 * around sqlite-net calls. The connection sits in a static field, so all subclasses use the same
 * one. GetDatabase opens it lazily through the ISQLite service, and CloseConnection disposes it so
 * that the next call opens a new one. Most wrappers run their call under the static DatabaseLock.
 * On failure they pass the exception to HandleException and then rethrow it unchanged.
 * HandleException sets a settings flag for SQLite errors whose message mentions "full" and asks
 * Xamarin.Forms to persist application properties.
 */
using System;
using System.Collections.Generic;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using SQLite;
using Xamarin.Forms;

namespace Bueffeln.DbAccess
{
    public abstract class AccessBase
    {
        /// <summary>
        /// GetLock guards only the creation and disposal of the connection, while DatabaseLock
        /// serializes statements. Where both are held, DatabaseLock is taken first, both in the
        /// wrappers and in CloseConnection.
        /// </summary>
        protected static object GetLock = new object();
        protected static object DatabaseLock = new object();

        /// <summary>
        /// Static, so one connection is shared by every subclass instance. It is null until first
        /// use and again after CloseConnection.
        /// </summary>
        private static SQLiteConnection database;

        private SQLiteConnection GetDatabase()
        {
            lock (GetLock)
            {
                // Checked under GetLock, so two threads that find it null at the same moment still
                // open only one connection.
                if (database == null)
                {
                    database = BueffelnHelper.GetService<ISQLite>().GetConnection();
                }
                return database;
            }
        }

        protected void DbCreateTable<T>()
        {
            lock (DatabaseLock)
            {
                try
                {
                    GetDatabase().CreateTable<T>();
                }
                catch (Exception ex)
                {
                    // Every wrapper below uses this pattern. HandleException only records and
                    // reports, and the bare throw rethrows the original exception with its stack
                    // trace, so callers still see the failure.
                    HandleException(ex);
                    throw;
                }
            }
        }
        protected int DbInsert<T>(T obj)
        {
            lock (DatabaseLock)
            {
                try
                {
                    return GetDatabase().Insert(obj);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }

        protected int DbInsertAll<T>(IEnumerable<T> obj, bool runInTransaction = true)
        {
            lock (DatabaseLock)
            {
                try
                {
                    // With runInTransaction true, sqlite-net wraps all the inserts in one
                    // transaction, so a failing row leaves none of them stored.
                    return GetDatabase().InsertAll(obj, runInTransaction);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }

        }

        protected int DbInsertOrReplace<T>(T obj)
        {
            lock (DatabaseLock)
            {
                try
                {
                    // INSERT OR REPLACE overwrites a row with the same key instead of raising a
                    // constraint error. The InsertFromWebService methods rely on it, so a repeated
                    // insert of the same object replaces the stored row.
                    return GetDatabase().InsertOrReplace(obj);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }

        protected int DbUpdate<T>(T obj)
        {
            lock (DatabaseLock)
            {
                try
                { 
                    return GetDatabase().Update(obj);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }

        protected TableQuery<T> Table<T>() where T : new()
        {
            lock (DatabaseLock)
            {
                try
                {
                    // sqlite-net builds a TableQuery lazily. The lock covers only its creation;
                    // the SQL runs later, when the caller enumerates the query, outside
                    // DatabaseLock.
                    return GetDatabase().Table<T>();
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }

        protected T DbGet<T>(object objectKey) where T : new()
        {
            lock (DatabaseLock)
            {
                try
                {
                    // sqlite-net's Get throws when no row has the key rather than returning null.
                    // The UpdateFromWebService methods catch this.
                    return GetDatabase().Get<T>(objectKey);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }

        protected int DbDelete<T>(object objectKey)
        {
            lock (DatabaseLock)
            {
                try
                {
                    return GetDatabase().Delete<T>(objectKey);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }
        protected int DbDelete<T>(T obj)
        {
            lock (DatabaseLock)
            {
                try
                {
                    return GetDatabase().Delete(obj);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }
        protected int DbDeleteAll<T>()
        {
            lock (DatabaseLock)
            {
                try
                {
                    return GetDatabase().DeleteAll<T>();
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }

        protected List<T> DbQuery<T>(string queryString, params object[] args) where T : new()
        {
            lock (DatabaseLock)
            {
                try
                {
                    return GetDatabase().Query<T>(queryString, args);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Like the single operations, the begin takes DatabaseLock; the lock is not held until the
        /// commit, so calls from other threads can still run inside the open transaction.
        /// </summary>
        protected void DbBeginTransaction()
        {
            lock (DatabaseLock)
            {
                try
                {
                    GetDatabase().BeginTransaction();
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }

        protected int DbExecute(string queryString, params object[] args)
        {
            lock (DatabaseLock)
            {
                try
                {
                    return GetDatabase().Execute(queryString, args);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }

        protected T DbExecuteScalar<T>(string queryString, params object[] args)
        {
            lock (DatabaseLock)
            {
                try
                {
                    // Returns the first column of the first row. When no row matches, sqlite-net
                    // returns default(T), for example null for string or 0 for int, and the
                    // GetFrageId helpers pass that value on.
                    return GetDatabase().ExecuteScalar<T>(queryString, args);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }

        protected void DbCommit()
        {
            lock (DatabaseLock)
            {
                try
                {
                    GetDatabase().Commit();
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }

        protected void DbRollback()
        {
            lock (DatabaseLock)
            {
                try
                {
                    GetDatabase().Rollback();
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// No DatabaseLock is held around the whole action; the Db* calls inside the action each
        /// take it per statement. sqlite-net commits when the action returns, and rolls back and
        /// rethrows when it throws.
        /// </summary>
        protected void DbRunInTransaction(Action action)
        {
            try
            {
                GetDatabase().RunInTransaction(action);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        protected void CloseConnection()
        {
            // Taking DatabaseLock first means no wrapper statement is running while the connection
            // is disposed.
            lock (DatabaseLock)
            lock (GetLock)
            {
                if (database != null)
                {
                    database.Dispose();
                }
                // Reset even when already null, so the next GetDatabase call opens a fresh
                // connection.
                database = null;
            }
        }

        private void HandleException(Exception ex)
        {
            try
            {
                // Matched by type name rather than by type, and by "full" anywhere in the
                // lowercased message. For example, a SQLiteException whose message contains "Full"
                // sets LetzteException to 1.
                if (ex.GetType().Name == "SQLiteException" && ex.Message.ToLower().Contains("full"))
                {
                    BueffelnHelper.GetSettings().LetzteException = 1;
                }

                // Walks down the InnerException chain, testing each level for the "full" case.
                // Only the innermost level starts SavePropertiesAsync, which is not awaited.
                if (ex.InnerException != null)
                {
                    HandleException(ex.InnerException);
                }
                else
                {
                    Application.Current.SavePropertiesAsync();
                }
            }
            catch (Exception innerException)
            {
                // Errors raised while handling are reported and swallowed, so the caller still
                // rethrows the original exception.
                ExceptionHandler.ReportBackgroundException(innerException, "DebugInfo: Fehler bei AccessBase HandleException() ");
            } 
        }

    }



}

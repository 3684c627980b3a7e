/*
 * Exposes the transaction and connection operations of AccessBase as public IDatabaseAccess
 * methods.
 */
using System;
using System.Threading.Tasks;

namespace Bueffeln.DbAccess
{
    public class DatabaseAccess : AccessBase, IDatabaseAccess
    {

        public void BeginTransaction()
        {
            DbBeginTransaction();
        }

        public void CommitTransaction()
        {
            DbCommit();
        }

        public void RunInTransaction(Action action)
        {
            DbRunInTransaction(action);
        }
        public async Task RunInTransactionAsync(Action action)
        {
            // Runs the transaction on a thread-pool thread. The connection is still the shared
            // one, and the Db* calls in the action still take DatabaseLock.
            await Task.Run(() =>
            {
                DbRunInTransaction(action);
            });
        }

        public void CloseDbConnection()
        {
            CloseConnection();
        }
    }
}

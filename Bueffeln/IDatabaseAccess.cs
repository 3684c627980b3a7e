/*
 * Declares transaction control, either as explicit begin and commit calls or by passing an action,
 * sync or async, plus closing the connection.
 */
using System;
using System.Threading.Tasks;

namespace Bueffeln
{
    public interface IDatabaseAccess
    {
        void BeginTransaction();
        void CommitTransaction();
        void RunInTransaction(Action action);
        Task RunInTransactionAsync(Action action);
        void CloseDbConnection();
    }
}

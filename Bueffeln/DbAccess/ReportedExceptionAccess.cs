/*
 * Tracks exception keys in the ReportedException table. IsReported returns true when any row has
 * the given key, and SetReported stores a row for that key via insert-or-replace.
 */
namespace Bueffeln.DbAccess
{
    using Dtos;
    using Dtos.Database;
    using Interfaces;

    public class ReportedExceptionAccess : AccessBase, IReportedExceptionAccess
    {
        public bool IsReported(string exceptionKey)
        {
            return this.DbQuery<ReportedException>("SELECT * FROM ReportedException WHERE ExceptionKey = ?", exceptionKey).Count > 0;
        }

        public void SetReported(string exceptionKey)
        {
            var reportedException = new ReportedException()
            {
                ExceptionKey = exceptionKey
            };
            DbInsertOrReplace(reportedException);
        }
    }
}

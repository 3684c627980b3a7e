/*
 * Tracks exception keys: query them with IsReported and record them with SetReported.
 */
namespace Bueffeln
{
    public interface IReportedExceptionAccess
    {
        bool IsReported(string exceptionKey);
        void SetReported(string exceptionKey);
    }
}

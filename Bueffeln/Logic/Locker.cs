/*
 * An expiring lock for one key whose GetLock returns true or false at once and never waits for the
 * holder. A hold lasts up to 15 seconds, after which the next request forces a release. All Locker
 * instances share one static monitor, while the held flag belongs to each instance.
 */
using Bueffeln.Shared;
using System;
using System.Threading;


namespace Bueffeln.Logic
{
    public class Locker
    {
        private static object _lock = new object();
        private int usingResource = 0;
        private DateTime timeout = DateTime.MinValue;
        private DateTime lastRequest = DateTime.MinValue;

        public Locker(string lockKey)
        {
            LockKey = lockKey;
        }

        public string LockKey { get; private set; }

        public bool GetLock()
        {
            lock (_lock) {
                // A request within one second of the previous one is refused. The refused request
                // also restarts that one-second window.
                if (lastRequest > DateTime.Now.AddSeconds(-1)) {
                    lastRequest = DateTime.Now;
                    return false;
                }
                lastRequest = DateTime.Now;
                if (Interlocked.Exchange(ref usingResource, 1) == 0) {
                    // Each successful acquire sets the expiry 15 seconds ahead.
                    timeout = DateTime.Now.AddSeconds(15);
                    CurrentStateHandler.AddDebugInfo("GetLock:" + LockKey);
                    return true;
                } else {
                    if (timeout < DateTime.Now) {
                        ExceptionHandler.ReportBackgroundException(new Exception(String.Format(
                            "DebugInfo: LockHandler - Timeoutposition erreicht: LockKey={0}, Timeout={1}, CurrentTime={2}",
                            LockKey, timeout.ToFormattedString("HH:mm:ss"), DateTime.Now.ToFormattedString("HH:mm:ss"))), "");
                        // An expired hold is reported, released and requested again. The monitor
                        // is reentrant, so the nested call does not block on it.
                        ReleaseLock();
                        return GetLock();
                    } else {
                        return false;
                    }
                }
            }
        }

        public void ReleaseLock()
        {
            lock (_lock) {
                CurrentStateHandler.AddDebugInfo("ReleaseLock:" + LockKey);
                Interlocked.Exchange(ref usingResource, 0);
            }
        }
    }
}

/*
 * Keeps one Locker per lock key, created on first request, and routes acquire and release calls to
 * it under a single static monitor. RunInLock runs an action only when the lock is obtained and
 * skips it otherwise.
 */
using Bueffeln.Interfaces;
using Bueffeln.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Bueffeln.Logic
{
    public class LockHandler : ILockHandler
    {
        private static object _lock = new object();
        private int usingResource = 0;

        private List<Locker> locks = new List<Locker>();

        public bool GetLock(string lockKey)
        {
            lock (_lock) {
                if (Interlocked.Exchange(ref usingResource, 1) == 0) {
                    try {

                        if (!locks.Any(a => a.LockKey == lockKey)) {
                            locks.Add(new Locker(lockKey));
                        }
                        return locks.First(a => a.LockKey == lockKey).GetLock();
                    } finally {
                        Interlocked.Exchange(ref usingResource, 0);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Releasing an unknown key does nothing.
        /// </summary>
        public void ReleaseLock(string lockKey)
        {
            lock (_lock) {
                var lockObject = locks.FirstOrDefault(a => a.LockKey == lockKey);
                if (lockObject == null) {
                    return;
                }
                lockObject.ReleaseLock();
            }
        }

        public void RunInLock(string lockKey, Action action)
        {
            if (GetLock(lockKey)) {
                try {
                    // The release sits in finally, so the lock is freed even if the action throws.
                    // If the lock is refused, the action never runs.
                    action();
                } finally {
                    ReleaseLock(lockKey);
                }
            }
        }
    }
}

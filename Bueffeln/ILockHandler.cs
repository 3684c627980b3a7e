/*
 * Declares named locks: taking one, releasing one, or running an action while holding one.
 */
using System;

namespace Bueffeln
{
    public interface ILockHandler
    {
        bool GetLock(string lockKey);
        void ReleaseLock(string lockKey);
        void RunInLock(string lockKey, Action action);
    }
}

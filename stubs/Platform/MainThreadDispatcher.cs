// Stands in for the phone's UI thread (Android's main looper): one thread that runs posted work in order,
// with a SynchronizationContext so that awaits started on it come back to it, as on the phone.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Bueffeln.Platform
{
    public class MainThreadDispatcher : SynchronizationContext
    {
        readonly BlockingCollection<Tuple<SendOrPostCallback, object>> queue = new BlockingCollection<Tuple<SendOrPostCallback, object>>();
        readonly HashSet<Timer> timers = new HashSet<Timer>();
        readonly Thread thread;
        int running;
        DateTime lastActivity = DateTime.UtcNow;

        public MainThreadDispatcher()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>Gets what work on this thread leaves uncaught, as AndroidEnvironment.UnhandledExceptionRaiser does on the phone.</summary>
        public static event Action<Exception> UnhandledException;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var work in queue.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref running, 1);
                try
                {
                    work.Item1(work.Item2);
                }
                catch (Exception ex)
                {
                    // Handed to the UnhandledException handlers; without one it is recorded. The loop goes on.
                    if (UnhandledException != null)
                        UnhandledException(ex);
                    else
                        PlatformInit.Record("unhandled exception on the main thread: " + ex);
                }
                finally
                {
                    lastActivity = DateTime.UtcNow;
                    Interlocked.Exchange(ref running, 0);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(Tuple.Create(d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { d(state); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Calls the callback on this thread after each interval until it returns false (Device.StartTimer).</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(__ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    lock (timers) timers.Remove(timer);
                    timer.Dispose();
                }
            }, null));
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public bool WaitIdle(int quietMs, int timeoutMs)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end)
            {
                if (queue.Count == 0 && running == 0 && (DateTime.UtcNow - lastActivity).TotalMilliseconds >= quietMs)
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }
    }
}

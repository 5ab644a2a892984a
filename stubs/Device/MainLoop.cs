/*
 * Stand-in for Android's main (UI) thread and its looper: one thread that runs queued actions and
 * timers in turn, with a SynchronizationContext on it so that awaits in the app continue there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace GarriNia.DeviceStandIn
{
    /// <summary>
    /// Exceptions from queued actions and timers go to Error, and the loop then goes on with the
    /// next one; on Android an exception left unhandled on the main thread ends the app's process.
    /// </summary>
    public class MainLoop : SynchronizationContext
    {
        class Timer
        {
            public long Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
            public bool KeepOnClear;
        }

        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<Timer> timers = new List<Timer>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        Thread thread;
        bool busy;

        // Runs after every action, on the main thread.
        public event Action AfterEach;
        public event Action<Exception> Error;

        // Set while an animation ticker runs.
        public bool Animating { get; set; }

        public bool IsMainThread
        {
            get { return Thread.CurrentThread == thread; }
        }

        public void Start()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => d(state));
        }

        public void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        // Runs the action on the main thread and waits for it; its exception is thrown here.
        public void Invoke(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default(T);
            Invoke(() => { result = func(); });
            return result;
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback, bool keepOnClear = false)
        {
            lock (gate)
            {
                timers.Add(new Timer { Due = Now + (long)interval.TotalMilliseconds, Interval = interval, Callback = callback, KeepOnClear = keepOnClear });
                Monitor.PulseAll(gate);
            }
        }

        // Drops what a closed app left queued or running on its timers.
        public void Clear()
        {
            lock (gate)
            {
                queue.Clear();
                timers.RemoveAll(t => !t.KeepOnClear);
            }
        }

        // Nothing queued, running, due or animating.
        public bool IsIdle
        {
            get
            {
                lock (gate)
                {
                    return queue.Count == 0 && !busy && !Animating && !timers.Any(t => t.Due <= Now);
                }
            }
        }

        long Now
        {
            get { return clock.ElapsedMilliseconds; }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action next = null;
                lock (gate)
                {
                    while (next == null)
                    {
                        if (queue.Count > 0)
                        {
                            next = queue.Dequeue();
                            break;
                        }
                        var due = timers.Where(t => t.Due <= Now).OrderBy(t => t.Due).FirstOrDefault();
                        if (due != null)
                        {
                            timers.Remove(due);
                            next = () => RunTimer(due);
                            break;
                        }
                        var wait = timers.Count == 0 ? Timeout.Infinite : (int)Math.Max(1, timers.Min(t => t.Due) - Now);
                        Monitor.Wait(gate, wait);
                    }
                    busy = true;
                }
                Execute(next);
                Execute(() => AfterEach?.Invoke());
                lock (gate)
                {
                    busy = false;
                }
            }
        }

        void RunTimer(Timer timer)
        {
            if (timer.Callback())
            {
                lock (gate)
                {
                    timer.Due = Now + (long)timer.Interval.TotalMilliseconds;
                    timers.Add(timer);
                }
            }
        }

        /// <summary>
        /// Catching here is what keeps this one main thread alive after an action or timer throws,
        /// so later posts and timers still run.
        /// </summary>
        void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Error?.Invoke(e);
            }
        }
    }
}

// The phone's main (UI) thread: one thread that keeps running its queue, with its own
// SynchronizationContext so that awaits in UI work come back to it. Xamarin.Forms'
// BeginInvokeOnMainThread, timers and the ticker post here; the app's TaskSerializer sends every
// Bluetooth call through it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace PhoneHost
{
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int pending; // queued or running
        long lastWork = Environment.TickCount64;

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>True when nothing is queued or running and nothing ran for quietMs, and no
        /// thread-pool work is queued (it may post here next).</summary>
        public bool IsIdle(int quietMs) => Volatile.Read(ref pending) == 0 && Environment.TickCount64 - lastWork >= quietMs && ThreadPool.PendingWorkItemCount == 0;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref pending);
            queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
                d(state);
            else
                Invoke(() => d(state)).Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        public void Post(Action action) => Post(_ => action(), null);

        /// <summary>Runs the work on the UI thread; the task ends when the work (and its awaits) end.</summary>
        public Task Invoke(Func<Task> work)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try { await work(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        public Task Invoke(Action work) => Invoke(() => { work(); return Task.CompletedTask; });

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                try { callback(state); }
                catch (Exception e) { Console.Error.WriteLine("! unhandled on the main thread: " + e); }
                finally
                {
                    lastWork = Environment.TickCount64;
                    Interlocked.Decrement(ref pending);
                }
            }
        }
    }
}

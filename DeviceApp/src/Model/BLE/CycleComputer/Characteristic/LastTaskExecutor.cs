/*
 * Merges overlapping requests so that only the newest one actually runs. Each call enqueues its
 * function and signals a background loop. The loop drains the queue, runs only the last function
 * taken, and gives its result or exception to every caller that was drained. Each caller waits on
 * its own event for up to ten minutes. Dispose stops the loop, and entries still queued then
 * receive an ObjectDisposedException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using System.Linq;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic
{
    public class LastTaskExecutor<T> : IDisposable
    {
        /// <summary>
        /// Holds one queued request. The Result and Exception setters also release the caller
        /// waiting on it.
        /// </summary>
        private class InnerQueuedTask<R>: IDisposable
        {
            private readonly ManualResetEventSlim manualResetEvent = new ManualResetEventSlim(false, 1);

            private readonly Func<Task<R>> func;

            private R result = default;

            public R Result
            {
                get { return result; }
                set
                {
                    result = value;
                    // The entry may already have been disposed by its caller's using block when
                    // the loop assigns to it, so the ObjectDisposedException is swallowed.
                    try { manualResetEvent.Set(); } catch (ObjectDisposedException) { }
                }
            }

            private Exception exception = default;

            public Exception Exception
            {
                get { return exception; }
                set
                {
                    exception = value;
                    try { manualResetEvent.Set(); } catch (ObjectDisposedException) { }
                }
            }

            public InnerQueuedTask(Func<Task<R>> func)
            {
                this.func=func;
            }

            /// <summary>
            /// Writes the backing fields directly, so running the function does not signal the
            /// waiter. The waiter is released only when runAsync assigns Result or Exception
            /// through the properties.
            /// </summary>
            public async Task RunAsync()
            {
                try
                {
                    result = await func.Invoke();
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }

            /// <summary>
            /// The wait blocks a pool thread. A TimeoutException is thrown if nothing is delivered
            /// within 10 minutes.
            /// </summary>
            public Task<R> WaitAsync()
            {
                return Task.Run(() =>
                {
                    if (manualResetEvent.Wait(TimeSpan.FromMinutes(10)))
                    {
                        if (Exception == default)
                        {
                            return Result;
                        }
                        else
                        {
                            throw Exception;
                        }
                    }
                    else
                    {
                        throw new TimeoutException();
                    }
                });
            }

            public void Dispose()
            {
                manualResetEvent.Dispose();
            }
        }


        private readonly ConcurrentQueue<InnerQueuedTask<T>> queue = new ConcurrentQueue<InnerQueuedTask<T>>();

        private readonly ManualResetEventSlim manualResetEvent = new ManualResetEventSlim(false, 1);

        private bool isDisposed = false;

        public LastTaskExecutor()
        {
            // The single consumer loop. When it ends, whether through the flag or an
            // ObjectDisposedException from the disposed event, it fails every entry still queued.
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    while (!isDisposed)
                    {
                        await runAsync();
                    }
                    throw new ObjectDisposedException(nameof(LastTaskExecutor<T>));
                }
                catch (ObjectDisposedException e)
                {
                    InnerQueuedTask<T> ret;
                    while (queue.TryDequeue(out ret))
                    {
                        ret.Exception = e;
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// For example, if A, B and C are queued before the loop wakes, only C's function runs, and
        /// A and B receive C's result. The functions of A and B are never invoked.
        /// </summary>
        public async Task<T> RunLastOneAsync(Func<Task<T>> func)
        {
            using (var task = new InnerQueuedTask<T>(func))
            {
                queue.Enqueue(task);

                manualResetEvent.Set();

                return await task.WaitAsync();
            }
        }

        public void Dispose()
        {
            isDisposed = true;
            manualResetEvent.Set();
            manualResetEvent.Dispose();
        }

        private async Task runAsync()
        {
            manualResetEvent.Wait();
            // The event is reset before the queue is drained. An enqueue that happens during
            // draining or execution therefore sets it again and triggers another pass.
            manualResetEvent.Reset();

            var tasks = new List<InnerQueuedTask<T>>(queue.Count);
            while (queue.TryDequeue(out var task))
            {
                tasks.Add(task);
            }

            var lastTask = tasks.LastOrDefault();

            if (lastTask != null)
            {
                await lastTask.RunAsync();

                if (lastTask.Exception == null)
                {
                    // The assignment also reaches lastTask itself, through the property, which is
                    // what releases its own waiter.
                    tasks.ForEach(t => t.Result = lastTask.Result);
                }
                else
                {
                    tasks.ForEach(t => t.Exception = lastTask.Exception);
                }
            }
        }
    }
}

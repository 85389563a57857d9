/*
 * Runs asynchronous delegates one at a time on the Xamarin.Forms main thread, lowest priority
 * value first. Each Run overload wraps the delegate in a runner, adds it to a shared bag on a
 * lazily created singleton and signals an event. A single long-running consumer then wakes, drains
 * the bag into a local list, drops runners whose callers gave up, sorts the list and runs the
 * first runner. The caller waits on a pool thread until the runner finishes or the timeout passes.
 * The returned task then carries the result, the delegate's exception or a TimeoutException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DeviceApp.Common;
using Xamarin.Forms;

namespace DeviceApp.Model.BLE
{
    public sealed class TaskSerializer : IDisposable
    {
        /// <summary>
        /// Used by every overload that takes no timeout. It bounds both the caller's wait and the
        /// consumer's wait for one delegate.
        /// </summary>
        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(60);

        private static TaskSerializer serializer = null;

        private static readonly object instanceLock = new object();

        // 生産側
        private readonly ConcurrentBag<ITaskRunner> taskBuffer;

        // 消費側
        private readonly ConcurrentBag<ITaskRunner> timeoutTaskBuffer;
        /// <summary>
        /// Each enqueue sets this event and the consumer resets it before draining. The second
        /// argument sets the spin count to 1.
        /// </summary>
        private readonly ManualResetEventSlim manualResetEvent;
        private bool disposedValue = false;

        private TaskSerializer()
        {
            this.taskBuffer = new ConcurrentBag<ITaskRunner>();
            this.timeoutTaskBuffer = new ConcurrentBag<ITaskRunner>();
            this.manualResetEvent = new ManualResetEventSlim(false, 1);

            //  BFS (Breadth First Search)
            var dequeueListener = new Action(() =>
            {
                // Runners taken from the bag but not yet run stay in this list across passes, so
                // priority is decided among everything waiting, not just the newest arrivals.
                // ConcurrentBag keeps no order of its own; the Sort below supplies the order.
                var taskList = new List<ITaskRunner>();

                try
                {
                    while (true)
                    {
                        // The consumer waits, then resets the event. A Set that arrives after the
                        // Reset is not lost: the drain below picks up the new runner, and the next
                        // Wait returns at once.
                        this.manualResetEvent.Wait();
                        this.manualResetEvent.Reset();
                        while (true)
                        {
                            // タスクキューからタスクを取り出す
                            if (this.taskBuffer.TryTake(out var task))
                            {
                                taskList.Add(task);
                            }
                            else // キューにタスクがなくなったらループを抜ける
                            {
                                // タイムアウトしたタスクがあれば除去する
                                while (this.timeoutTaskBuffer.TryTake(out var timeoutTask))
                                {
                                    // Remove matches by reference. It returns false for a runner
                                    // that has already run, so a late timeout report just finds
                                    // nothing here.
                                    taskList.Remove(timeoutTask);
                                }

                                if (taskList.Count == 0) // キューにタスクが無い
                                {
                                    break;
                                }

                                // Sort uses CompareTo, which puts the lower TaskPriority value
                                // first and, on a tie, the earlier creation time. For example, two
                                // Middle tasks created at t=1 s and t=2 s run in that order, and
                                // any task with a lower priority value runs before both.
                                taskList.Sort();

                                // タスクを取り出す
                                var runTask = taskList[0];

                                // タスクを実行する
                                runTask.Run();
                                // Run blocks this consumer until the delegate finishes or the
                                // runner's Timeout passes. One delegate therefore runs at a time,
                                // unless a delegate overruns its timeout.
                                taskList.Remove(runTask);
                            }
                        }
                    }
                }
                catch (ObjectDisposedException e)
                {
                    // Disposing the serializer disposes the event, so Wait throws here; the
                    // exception is logged and the consumer loop ends.
                    Logger.LogException(e);
                }
            });

            // LongRunning asks the scheduler for a dedicated thread for this endless loop instead
            // of a pool worker.
            Task.Factory.StartNew(dequeueListener, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// This lazy creation is synchronised, so concurrent first calls share one instance and
        /// its single consumer.
        /// </summary>
        private static TaskSerializer GetInstance()
        {
            lock (TaskSerializer.instanceLock)
            {
                if (TaskSerializer.serializer == null)
                {
                    TaskSerializer.serializer = new TaskSerializer();
                }

                return TaskSerializer.serializer;
            }
        }

        /// <summary>
        /// These convenience overloads fill in DefaultTimeout and TaskPriority.Middle, and every
        /// one of them ends in the four-argument form.
        /// </summary>
        public static Task<T> Run<T>(Func<CancellationTokenSource, Task<T>> func)
        {
            return Run<T>(func, TaskSerializer.DefaultTimeout);
        }

        public static Task<T> Run<T>(Func<CancellationTokenSource, Task<T>> func, TimeSpan timeout)
        {
            return Run<T>(func, timeout, TaskPriority.Middle);
        }

        public static Task<T> Run<T>(Func<CancellationTokenSource, Task<T>> func, TaskPriority priority)
        {
            return Run<T>(func, TaskSerializer.DefaultTimeout, priority);
        }

        public static Task<T> Run<T>(Func<CancellationTokenSource, Task<T>> func, TimeSpan timeout, TaskPriority priority)
        {
            // Task.Run unwraps the inner task, so the returned Task<T> completes with the runner's
            // result, its exception or a TimeoutException. The blocking wait happens on a pool
            // thread, not on the caller's thread.
            return Task.Run(new Func<Task<T>>(() =>
            {
                using (var runner = new TaskSerializeRunner<T>(func, timeout, priority))
                {
                    var serializerInstance = TaskSerializer.GetInstance();
                    serializerInstance.taskBuffer.Add(runner);
                    serializerInstance.manualResetEvent.Set();

                    // The timeout counts from enqueueing, so time spent in the queue counts
                    // against it. With the 60 s default, a task queued behind one that runs 50 s
                    // has about 10 s left. Leaving the using block disposes the runner, and the
                    // consumer then skips its delegate if it reaches it later.
                    var result = runner.WaitResult(timeout);

                    return result;
                }
            }
            ));
        }

        public static Task Run(Func<CancellationTokenSource, Task> func)
        {
            return Run(func, TaskSerializer.DefaultTimeout);
        }

        public static Task Run(Func<CancellationTokenSource, Task> func, TimeSpan timeout)
        {
            return Run(func, timeout, TaskPriority.Middle);
        }

        public static Task Run(Func<CancellationTokenSource, Task> func, TaskPriority priority)
        {
            return Run(func, TaskSerializer.DefaultTimeout, priority);
        }

        /// <summary>
        /// Same flow as the generic form, for delegates that return no result.
        /// </summary>
        public static Task Run(Func<CancellationTokenSource, Task> func, TimeSpan timeout, TaskPriority priority)
        {
            return Task.Run(new Func<Task>(() =>
            {
                using (var runner = new TaskSerializeRunner(func, timeout, priority))
                {
                    var serializerInstance = TaskSerializer.GetInstance();
                    serializerInstance.taskBuffer.Add(runner);
                    serializerInstance.manualResetEvent.Set();

                    var result = runner.WaitResult(timeout);

                    return result;
                }
            }
            ));
        }

        /// <summary>
        /// disposedValue makes repeated calls dispose the event only once; that disposal ends the
        /// consumer loop.
        /// </summary>
        public void Dispose()
        {
            if (!disposedValue)
            {
                this.manualResetEvent.Dispose();
            }
            disposedValue = true;
        }

        private interface ITaskRunner : IComparable<ITaskRunner>
        {
            TaskPriority TaskPriority { get; }

            DateTime DateTime { get; }

            void Run();
        }

        private abstract class AbstractTaskSerializeRunner<T> : IDisposable, TaskSerializer.ITaskRunner
        {
            public TaskPriority TaskPriority { get; }

            /// <summary>
            /// Stamped when the runner is created, just before it is enqueued. It breaks priority
            /// ties in first-come order.
            /// </summary>
            public DateTime DateTime { get; } = DateTime.Now;

            public Exception Exception { get; protected set; }

            protected ManualResetEventSlim ManualResetEvent { get; } = new ManualResetEventSlim(false, 1);

            /// <summary>
            /// Passed to the delegate. WaitResult cancels it on timeout, so a delegate that
            /// observes the token can stop early.
            /// </summary>
            protected CancellationTokenSource TokenSource { get; } = new CancellationTokenSource();

            protected TimeSpan Timeout = TaskSerializer.DefaultTimeout;

            protected bool IsDisposed { get; private set; } = false;

            public AbstractTaskSerializeRunner(TaskPriority priority)
            {
                this.TaskPriority = priority;
            }

            /// <summary>
            /// IsDisposed is set before anything is disposed, so a later Run sees it and does not
            /// invoke the delegate.
            /// </summary>
            public void Dispose()
            {
                if (!this.IsDisposed)
                {
                    this.IsDisposed = true;
                    this.ManualResetEvent.Dispose();
                    this.TokenSource.Dispose();
                }
            }

            /// <summary>
            /// Returns 0 only when the priorities are equal and the timestamps identical; Sort may
            /// then order the two runners either way.
            /// </summary>
            public int CompareTo(TaskSerializer.ITaskRunner other)
            {
                if (this.TaskPriority < other.TaskPriority)
                {
                    return -1;
                }
                else if (this.TaskPriority > other.TaskPriority)
                {
                    return 1;
                }
                else if (this.DateTime < other.DateTime)
                {
                    return -1;
                }
                else if (this.DateTime > other.DateTime)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }

            public abstract void Run();

            public abstract T WaitResult(TimeSpan timeout);
        }

        private class TaskSerializeRunner : AbstractTaskSerializeRunner<Task>
        {
            private readonly Func<CancellationTokenSource, Task> func;

            public TaskSerializeRunner(Func<CancellationTokenSource, Task> func, TimeSpan timeout, TaskPriority priority) : base(priority)
            {
                this.func = func;
                this.Timeout = timeout;
            }

            public override void Run()
            {
                // A per-run event lets the consumer thread block while the delegate runs on the
                // main thread. The async lambda returns at its first await, so
                // BeginInvokeOnMainThread alone would not wait for the delegate to finish.
                using (var resetEvent = new ManualResetEventSlim(false, 1))
                {
                    Device.BeginInvokeOnMainThread(new Action(async () =>
                    {
                        try
                        {
                            if (!IsDisposed)
                            {
                                await func(this.TokenSource);
                            }
                        }
                        catch (Exception e)
                        {
                            // The exception is stored rather than rethrown, so WaitResult can hand
                            // it to the caller as a faulted task.
                            Exception = e;
                        }
                        finally
                        {
                            resetEvent.Set();
                            ManualResetEvent.Set();
                        }
                    }));

                    // If the delegate outlasts Timeout, the consumer moves on while the delegate
                    // keeps running on the main thread.
                    resetEvent.Wait(Timeout);
                }
            }

            public override Task WaitResult(TimeSpan timeout)
            {
                if (ManualResetEvent.Wait(timeout))
                {
                    if (Exception != null)
                    {
                        return Task.FromException(Exception);
                    }
                    return Task.CompletedTask;
                }
                else
                {
                    // On timeout the token is cancelled, and the runner is reported to the
                    // consumer so it is dropped if it has not run yet.
                    this.TokenSource.Cancel();
                    TaskSerializer.GetInstance().timeoutTaskBuffer.Add(this);
                    return Task.FromException(new TimeoutException());
                }
            }
        }

        private class TaskSerializeRunner<T> : AbstractTaskSerializeRunner<Task<T>>
        {
            public T Result { get; private set; }

            private readonly Func<CancellationTokenSource, Task<T>> func;

            public TaskSerializeRunner(Func<CancellationTokenSource, Task<T>> func, TimeSpan timeout, TaskPriority priority) : base(priority)
            {
                this.func = func;
                this.Timeout = timeout;
            }

            public override void Run()
            {
                using (var resetEvent = new ManualResetEventSlim(false, 1))
                {
                    Device.BeginInvokeOnMainThread(new Action(async () =>
                    {
                        try
                        {
                            if (!IsDisposed)
                            {
                                T result = await func(this.TokenSource);
                                // Result is written only on success. After an exception it stays
                                // default(T), and WaitResult returns the exception instead.
                                Result = result;
                            }
                        }
                        catch (Exception e)
                        {
                            Exception = e;
                        }
                        finally
                        {
                            resetEvent.Set();
                            ManualResetEvent.Set();
                        }
                    }));

                    resetEvent.Wait(Timeout);
                }
            }

            public override Task<T> WaitResult(TimeSpan timeout)
            {
                if (ManualResetEvent.Wait(timeout))
                {
                    if (Exception != null)
                    {
                        return Task.FromException<T>(Exception);
                    }
                    return Task.FromResult<T>(Result);
                }
                else
                {
                    this.TokenSource.Cancel();
                    TaskSerializer.GetInstance().timeoutTaskBuffer.Add(this);
                    return Task.FromException<T>(new TimeoutException());
                }
            }
        }
    }
}

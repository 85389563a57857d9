using System;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace DeviceApp.Model.BLE.PMS
{
    /// <summary>
    /// Runs tasks serially in a thread safe manner.
    /// </summary>
    public class PMSTaskSerializer
    {
        /// <summary>
        /// Every overload that takes no timeout ends up with this 30-second limit.
        /// </summary>
        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(30);
        private static SemaphoreSlim semaphore = new SemaphoreSlim(1);
        private static readonly ManualResetEventSlim manualResetEvent = new ManualResetEventSlim(false, 1);

        /// <summary>
        /// Runs the given task, func or action once other existing tasks are completed.
        /// </summary>
        /// <param name="func">The task to complete.</param>
        public static Task<T> Run<T>(Func<CancellationTokenSource, Task<T>> func)
        {
            // The overloads chain down to the four-argument form and fill in DefaultTimeout and
            // TaskPriority.Middle where the caller gives none.
            return Run(func, DefaultTimeout);
        }

        /// <summary>
        /// Runs the given task, func or action once other existing tasks are completed.
        /// </summary>
        /// <param name="func">The task to complete.</param>
        /// <param name="timeout">The time limit of the task.</param>
        public static Task<T> Run<T>(Func<CancellationTokenSource, Task<T>> func, TimeSpan timeout)
        {
            return Run(func, timeout, TaskPriority.Middle);
        }

        /// <summary>
        /// Runs the given task, func or action once other existing tasks are completed.
        /// </summary>
        /// <param name="func">The task to complete.</param>
        public static Task<T> Run<T>(Func<CancellationTokenSource, Task<T>> func, TaskPriority priority)
        {
            return Run(func, DefaultTimeout, priority);
        }

        /// <summary>
        /// Runs the given task, func or action once other existing tasks are completed.
        /// </summary>
        /// <param name="func">The task to complete.</param>
        /// <param name="timeout">The time limit of the task.</param>
        public static async Task<T> Run<T>(Func<CancellationTokenSource, Task<T>> func, TimeSpan timeout, TaskPriority priority)
        {
            // Ordering, timeout and priority are all handled by TaskSerializer. This class only
            // supplies the defaults, and an exception from func reaches the caller through the
            // await.
            if (Device.RuntimePlatform == Device.iOS)
            {
                return (await TaskSerializer.Run(func, timeout, priority));
            }
            else
            {
                return (await TaskSerializer.Run(func, timeout, priority));
            }
        }

        /// <summary>
        /// Runs the given task, func or action once other existing tasks are completed.
        /// </summary>
        /// <param name="func">The task to complete.</param>
        public static Task Run(Func<CancellationTokenSource, Task> func)
        {
            return Run(func, DefaultTimeout);
        }

        /// <summary>
        /// Runs the given task, func or action once other existing tasks are completed.
        /// </summary>
        /// <param name="func">The task to complete.</param>
        /// <param name="timeout">The time limit of the task.</param>
        public static Task Run(Func<CancellationTokenSource, Task> func, TimeSpan timeout)
        {
            return Run(func, timeout, TaskPriority.Middle);
        }

        /// <summary>
        /// Runs the given task, func or action once other existing tasks are completed.
        /// </summary>
        /// <param name="func">The task to complete.</param>
        public static Task Run(Func<CancellationTokenSource, Task> func, TaskPriority priority)
        {
            return Run(func, DefaultTimeout, priority);
        }

        /// <summary>
        /// Runs the given task, func or action once other existing tasks are completed.
        /// </summary>
        /// <param name="func">The task to complete.</param>
        /// <param name="timeout">The time limit of the task.</param>
        public static async Task Run(Func<CancellationTokenSource, Task> func, TimeSpan timeout, TaskPriority priority)
        {
            // Same delegation as the generic form, for work that returns no value.
            if (Device.RuntimePlatform == Device.iOS)
            {
                await TaskSerializer.Run(func, timeout, priority);
            }
            else
            {
                await TaskSerializer.Run(func, timeout, priority);
            }
        }
    }
}

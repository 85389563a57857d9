/*
 * Serializes bluetooth work on a characteristic with a one-slot semaphore, so derived classes that
 * wrap writes or indications in UsingSemaphore run them one at a time per instance. IndicateAsync
 * builds on that: inside the semaphore it runs an optional preprocessing step, then subscribes to
 * value updates, starts notifications and waits, with timeout and retry, for the first update.
 * Dispose disposes the semaphore, after which serialized calls return the default of their result
 * type.
 */
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic
{
    public abstract class SerializedCharacteristicBase : CharacteristicBase, IDisposable
    {
        /// <summary>Serializes bluetooth access</summary>
        private SemaphoreSlim s = new SemaphoreSlim(1);

        public SerializedCharacteristicBase(ICharacteristic characteristic)
            : base(characteristic)
        { }

        /// <summary>Use <see cref="SemaphoreSlim"/> and serialized
        /// bluetooth access</summary>
        protected async Task<T> UsingSemaphore<T>(Func<Task<T>> callback)
        {
            // Once Dispose has run, WaitAsync or Release throws ObjectDisposedException; both are
            // swallowed, so the caller gets default(T), such as null for a table, instead of an
            // exception.
            try
            {
                await s.WaitAsync().ConfigureAwait(false);
                return await callback();
            }
            catch (ObjectDisposedException)
            { return default; }
            finally
            {
                try
                { s.Release(); }
                catch (ObjectDisposedException)
                { }
            }
        }

        /// <summary>Indicate bluetooth characteristic
        /// with timeout and retry</summary>
        protected async Task<T> IndicateAsync<T>(T defaultResult, T timeoutResult,
            Func<Task> preprocessTask, Func<CharacteristicUpdatedEventArgs, T> handler,
            string className, int timeout = 30000, int retry = 3)
            => await UsingSemaphore(async () =>
            {
                if (preprocessTask != null)
                    await preprocessTask();

                using (var done = new ManualResetEventSlim(false, 1))
                {
                    // done.Wait blocks its thread, so the wait loop runs on the thread pool
                    // instead of the caller's thread.
                    return await Task.Run(async () =>
                    {
                        var result = defaultResult;
                        void Callback(object sender, CharacteristicUpdatedEventArgs e)
                        {
                            result = handler(e);
                            done.Set();
                        }

                        // Every attempt subscribes, starts updates and waits up to timeout ms, and
                        // the finally block stops updates and unsubscribes even on success; with
                        // the defaults, three 30000 ms timeouts mean about 90 s before
                        // timeoutResult comes back.
                        for (var i = 0; i < retry; i++)
                        {
                            try
                            {
                                this.Characteristic.ValueUpdated += Callback;
                                Logger.D($"[{Device.Name}:{Device.Id}] Start notify {className}.");
                                await StartUpdatesAsync();

                                if (!done.Wait(timeout))
                                {
                                    Logger.W($"[{Device.Name}:{Device.Id}] Timeout notify {className}.");
                                    continue;
                                }
                                return result;
                            }
                            finally
                            {
                                Logger.D($"[{Device.Name}:{Device.Id}] Stop notify {className}.");
                                await StopUpdatesAsync();
                                this.Characteristic.ValueUpdated -= Callback;
                            }
                        }

                        return timeoutResult;
                    });
                }
            });

        public virtual void Dispose()
            => s.Dispose();
    }
}

using DeviceApp.Model.CycleComputer.Config.Log;
using System;

namespace DeviceApp.Model.SyvoTor
{
    /// <seealso cref="System.EventArgs" />
    public class LogUploadProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Log and Progress stay settable after construction, so a handler can change what later
        /// handlers of the same event see.
        /// </summary>
        public CycleComputerLog Log { get; set; }
        public int Progress { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogUploadProgressEventArgs"/> class.
        /// </summary>
        public LogUploadProgressEventArgs(CycleComputerLog log, int progress)
        {
            this.Log = log;
            this.Progress = progress;
        }
    }
}

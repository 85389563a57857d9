/*
 * Event data that carries the workout log concerned, used by progress, download and state-change
 * events.
 */
using System;

namespace DeviceApp.Model.CycleComputer.Config.Log
{
    public class LogEventArgs : EventArgs
    {
        /// <summary>
        /// ログオブジェクト
        /// </summary>
        public CycleComputerLog Log { get; }

        public LogEventArgs(CycleComputerLog log)
        {
            Log = log;
        }
    }
}

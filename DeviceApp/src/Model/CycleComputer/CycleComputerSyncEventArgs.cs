/*
 * Holds a cycle computer Sync value plus two flags for a sync event. The constructor's second
 * argument sets hasFinishInitialSetup and its third sets ForceToSyncWithControlDBData, so argument
 * order differs from property order.
 */
namespace DeviceApp.Model.CycleComputer
{
    /// <summary>
    /// SyvoTorSyncEvent
    /// </summary>
    public class CycleComputerSyncEventArgs
    {
        /// <summary>
        /// Sync
        /// </summary>
        public CycleComputer.Sync Sync { get; set; }

        /// <summary>
        /// ForceToSyncWithControlDBData
        /// </summary>
        public bool ForceToSyncWithControlDBData { get; set; }

        /// <summary>
        /// hasFinishInitialSetup
        /// </summary>
        public bool hasFinishInitialSetup { get; set; }


        public CycleComputerSyncEventArgs(CycleComputer.Sync sync, bool hasFinishInitialSetup, bool syncWithDBData)
        {
            Sync = sync;
            this.hasFinishInitialSetup = hasFinishInitialSetup;
            ForceToSyncWithControlDBData = syncWithDBData;
        }
    }
}

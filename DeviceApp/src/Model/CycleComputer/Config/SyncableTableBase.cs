/*
 * Keeps one configuration group for a cycle computer in step between the local cache and the
 * device over BLE. A constructor fills Value from a copy of a given table, or from the cached row
 * for the computer's ID, or from a new empty table. SyncFromCycleComputerAsync reads the device
 * through the subclass's ReadCharacteristicAsync and stores the result. SyncToCycleComputerAsync
 * sends Value through WriteCharacteristicAsync and then stores Value. After either one, the
 * registered computer with the same ID is looked up and its LastConfiguredDateTimeOfAllConfigs is
 * written back to the cache.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using DeviceApp.Model.BLE.CycleComputer;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using DeviceApp.Common;
using DeviceApp.View.Popup;
using DeviceApp.Resource;
using CacheDataProvider.Table;
using DeviceApp.Model.CycleComputer.WiFi;

namespace DeviceApp.Model.CycleComputer.Config
{
    public abstract class SyncableTableBase<TABLE> : SyncableBase<TABLE>
        where TABLE: class, ICycleComputerConfig, new()
    {
        public SyncableTableBase(int cycomId, string bleId, TABLE table) 
            : base(bleId) 
        {
            // Value is a new instance filled by Copy rather than the caller's object itself, and
            // its ID is then set to cycomId whatever the source table held.
            Value = new TABLE();
            Value.Copy(table);
            Value.CycleComputerID = cycomId;
        }

        public SyncableTableBase(int cycomId, string bleId) 
            : base(bleId) 
        {
            // When there is no cached row, an empty new TABLE is used, so Value is never null
            // after construction.
            Value = DataProvider.GetCycleComputerConfig<TABLE>(cycomId) ?? new TABLE();
            Value.CycleComputerID = cycomId;
        }

        /// <summary>
        /// Synchronize data from cycle computer.
        /// </summary>
        public override async Task<bool> SyncFromCycleComputerAsync()
        {
            var value = await ReadCharacteristicAsync();
            if (value == null)
                return false;
            // The table just read gets the ID of the current Value before it is stored, so it is
            // registered against this computer.
            value.CycleComputerID = Value.CycleComputerID;
            var result = DataProvider.RegisterCycleComputerConfig(value, DateTime.MinValue);
            // Value is replaced only when the cache accepts the read table. If the store is
            // refused, the old Value stays and false is returned at the end, but the
            // last-configured time below is still written.
            if(result)
            {
                Value = value;
            }

            // get ctargetted device
            var cc = App.GetCycleComputerAccessor().GetRegisteredCycleComputer().FirstOrDefault(c => c.ID == Value.CycleComputerID);
        
            //If computer is get on ble connection. fill with epoc.
            var lastConfiguredDt = cc.IsConnected ? DateTimeOffset.FromUnixTimeMilliseconds(0).DateTime : DateTime.UtcNow;
            // A connected computer gets the Unix epoch (0 ms, so 1970-01-01 00:00) as its
            // last-configured time, and any other computer gets the current UTC time. The whole
            // computer row is then stored again.
            cc.Value.LastConfiguredDateTimeOfAllConfigs = lastConfiguredDt;
            DataProvider.RegisterCycleComputerConfig(cc.Value);

            if(cc.IsConnect)
            {
                DebugModeUtility.WriteDLog($"LastConfiguredDateTime updated with Unixtime 0 : Configs[{this.Configs}]");
            }

            return result;
        }

        public override async Task<ERROR_CODE> SyncToCycleComputerAsync()
        {
            var result = await WriteCharacteristicAsync();
            // LOGGING only chooses which popup appears. Execution still falls through and stores
            // Value locally below.
            if (result == ERROR_CODE.LOGGING)
            {
                if (App.GetSyncWatcher().IsCycleComputerSyncProgress())
                {
                    PopupUtility.PushAndPop(AppResources.NotChangedSomeInLogging);
                }
                else
                {
                    PopupUtility.PushAndPop(AppResources.FailureInLoggingAfterSync);
                }
            }

            // A NO_ERROR write passes DateTime.MinValue, and any other code, LOGGING included,
            // passes the current UTC time. The same value goes into LastUpdateDateTime and into
            // the store call.
            var datetime = result == ERROR_CODE.NO_ERROR ?
                            DateTime.MinValue : DateTime.UtcNow;
            // A first write inserts the row, and an insert keeps the row's own date: set it here.
            Value.LastUpdateDateTime = datetime;
            var r = this.DataProvider.RegisterCycleComputerConfig(Value, datetime);
            if (r == false)
            {
                Logger.E(Value);
            }

            // get ctargetted device
            var cc = App.GetCycleComputerAccessor().GetRegisteredCycleComputer().FirstOrDefault(c => c.ID == Value.CycleComputerID);

            var lastConfiguredDt = cc.IsConnected ? DateTimeOffset.FromUnixTimeMilliseconds(0).DateTime : DateTime.UtcNow;
            cc.Value.LastConfiguredDateTimeOfAllConfigs = lastConfiguredDt;
            DataProvider.RegisterCycleComputerConfig(cc.Value);

            if (cc.IsConnect)
            {
                DebugModeUtility.WriteDLog($"LastConfiguredDateTime updated with Unixtime 0 : Configs[{this.Configs}]");
            }
            // The device's code is returned only when the local store succeeded. A refused store
            // turns any result, even NO_ERROR, into FAILED_COMMUNICATION.
            return r ? result : ERROR_CODE.FAILED_COMMUNICATION;
        }
    }
}

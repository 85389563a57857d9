/*
 * Course navigation settings group synced through SyncableTableBase over the device's course-navi
 * BLE read and write.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE;
using DeviceApp.Model.BLE.CycleComputer;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    public class CourseConfig : SyncableTableBase<CacheDataProvider.Table.CourseConfigTable>
    {
        public override CacheDataProvider.CYCLE_COMPUTER_CONFIGS Configs => CacheDataProvider.CYCLE_COMPUTER_CONFIGS.COURSE_CONFIG;
        
        public CourseConfig(int cycomId, string bleId) : base(cycomId, bleId)
        {
        }

        public override async Task<CacheDataProvider.Table.CourseConfigTable> ReadCharacteristicAsync()
        {
            try
            {
                // A read exception is logged and returns null, which makes
                // SyncFromCycleComputerAsync return false without touching Value.
                return await BleAccessor.ReadCourseNaviConfigAsync(BleID);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return null;
            }
        }

        public override async Task<ERROR_CODE> WriteCharacteristicAsync()
        {
            try
            {
                // The write already yields an ERROR_CODE, which is passed through unchanged; only
                // an exception maps to FAILED_COMMUNICATION.
                return await BleAccessor.WriteCourseNaviConfigAsync(BleID, this.Value);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }
    }


}

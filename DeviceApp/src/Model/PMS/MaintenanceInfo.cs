/*
 * Builds maintenance records for a pedalling monitor sensor on top of PMSMaintenanceTable, either
 * by copying an existing record, by wrapping a table read from a sensor, or from individual
 * values. When it wraps a table, it replaces RawData with a readable text report (serial number,
 * device id, read time, battery state, hours run since the battery change, calibration state,
 * total hours) followed by the table's own raw data. Message and CheckIsCalibrate turn the battery
 * state and the MagnetCalibrated flag into localized text.
 */
using DeviceApp.Resource;
using System;
using CacheDataProvider;
using CacheDataProvider.Table;

namespace DeviceApp.Model.PMS
{
    public class MaintenanceInfo : PMSMaintenanceTable
    {
        public MaintenanceInfo()
        {

        }
        /// <summary>
        /// MaintenanceInfoを引数にしたコンストラクタ
        /// </summary>
        /// <param name="info"></param>
        public MaintenanceInfo(MaintenanceInfo info) : base(info)
        {
        }

        /// <summary>
        /// PMSMaintenanceTableを引数にとるコンストラクタ
        /// </summary>
        /// <param name="table"></param>
        /// <param name="pms"></param>
        public MaintenanceInfo(PMSMaintenanceTable table, PedallingMonitorSensor pms) : base(table)
        {

            // Running times are held in seconds and shown in hours with one decimal place; for
            // example 5400 seconds gives 1.5, printed by ToString("F1") as "1.5".
            float time = (float)table.BatteryRunningTime / 3600.000F;
            // CheckIsCalibrate reads this object's MagnetCalibrated as left by base(table), not a
            // value passed in here.
            string isCalibrate = CheckIsCalibrate();
            float totalTime = (float)table.TotalRunningTime / 3600.000F;
            string data = pms.SerialNumber + Environment.NewLine;
            data += pms.DeviceID + Environment.NewLine;
            data += $"Get Data Time {table.UpdateDateTime.ToLocalTime().ToString()}" + Environment.NewLine;
            data += $"Battery {table.BatteryState.ToString()}" + Environment.NewLine;
            data += $"Operating Time After Replace Battery {time.ToString("F1")} hour" + Environment.NewLine;
            data += $"Magnet Cal {isCalibrate}" + Environment.NewLine;
            data += $"Operating Time {totalTime.ToString("F1")} hour" + Environment.NewLine + Environment.NewLine;
            // The table's raw data follows the header after the blank line added above, and the
            // combined text replaces the RawData that came from the table.
            data += table.RawData;
            RawData = data;
        }

        /// <summary>
        /// メンテナンス情報
        /// </summary>
        public MaintenanceInfo(string message, DateTime updateDateTime, BATTERY_STATUS battery, uint bRunningTime, bool calibration, uint totalRunningTime, string rawData)
        {
            UpdateDateTime = updateDateTime;
            BatteryState = battery;
            BatteryRunningTime = bRunningTime;
            MagnetCalibrated = calibration;
            TotalRunningTime = totalRunningTime;
            RawData = rawData;
        }

        /// <summary>
        /// ウィジジェットに表示するメッセージを作る
        /// </summary>
        public string Message
        {
            get
            {
                string message = string.Empty;
                // An empty result means neither battery nor calibration needs attention.
                if (BatteryState == BATTERY_STATUS.LOW || BatteryState == BATTERY_STATUS.CRITICAL)
                {
                    //電池交換
                    message = AppResources.S007MessageBattery;
                }
                // The newline is added whether or not a battery message came first, so when only
                // calibration is missing the message starts with a line break.
                if (!MagnetCalibrated)
                {
                    //校正
                    message += Environment.NewLine;
                    message += AppResources.S007MessageCalibration;
                }
                return message;
            }
        }

        /// <summary>
        /// メッセージ作成用メソッド
        /// キャリブレーションをしているかどうかを文字列に変換するメソッド
        /// </summary>
        private string CheckIsCalibrate()
        {
            string calibration = "";
            if (MagnetCalibrated)
            {
                calibration = AppResources.S007MagnetCalibrated;
            }
            else
            {
                calibration = AppResources.S007NotMagnetCalibrated;
            }
            return calibration;
        }


    }
}

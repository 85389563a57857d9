/*
 * Declares, inside the partial G003 page class, two nested enums: one names where navigation into
 * the page came from, and the other names which device kind that transition concerns.
 */
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.Connectivity;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BLE = Plugin.BLE.CrossBluetoothLE;

namespace DeviceApp.View
{
    /// <summary>	ペアリング、データ受信ページ
    /// 			ペアリングと、Cycle Computer サービスのデータ受信を行うページ。
    /// </summary> 
    public partial class G003 : ControlAppContentPage
    {
        /// <summary>
        /// NONE is the first member, so it is the default value (0) of an unassigned field of this
        /// type.
        /// </summary>
        public enum G003TransitionSource
        {
            NONE,       // 未定義
            G002,       // データ種別ページ
            G004,       // パス記録ページ
            G005,       // 個別データ送信ページ
            C001,       // ルートビュー
        }

        /// <summary>
        /// With no NONE member, an unassigned value of this type defaults to CycleComputer (0).
        /// </summary>
        public enum G003TransitionSourceDeviceKind
        {
            CycleComputer,              // Cycle Computer
            PedallingMonitorSensor,     // Pedalling Monitor Sensor
        }
    }
}

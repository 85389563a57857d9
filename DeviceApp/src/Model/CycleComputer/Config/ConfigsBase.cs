/*
 * Base class for a class that manages a set of IConfigAble configs for one cycle computer. It
 * keeps the cycle computer ID and BLE ID given at construction and gets the BLE accessor when the
 * instance is created.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.View.Popup;

namespace DeviceApp.Model.CycleComputer.Config
{
    /// <summary>
    /// ConfigBaseを使用するクラス用の基底クラス
    /// </summary>
    public abstract class ConfigsBase<CONFIG> where CONFIG : IConfigAble
    {
        /// <summary>
        /// サイクルコンピュータID
        /// </summary>
        public int CycleComputerID { get; }
        /// <summary>
        /// サイクルコンピュータのBLE ID
        /// </summary>
        public string BleID { get; }
        protected ICycleComputerBLEAccessor BleAccessor { get; } = CycleComputerAccessor.GetBLEAccessor();

        public ConfigsBase(int cycomId, string bleId)
        {
            CycleComputerID = cycomId;
            BleID = bleId;
        }
    }
}

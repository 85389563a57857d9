/*
 * Holds fixed 128-bit Bluetooth Low Energy UUIDs for a cycle computer, split by region into bike
 * and sensor items, device and file items, sync settings, partner and map items, and Wi-Fi items.
 * Each value is parsed once from its string when the class is first touched and is only read after
 * that. Guid equality compares by value, so a UUID built elsewhere matches a field here if it has
 * the same digits. In every custom group the entries share the last three fields and step the low
 * digits of the first field by one, while the group's first entry stands apart from that run.
 */
using System;

namespace DeviceApp.Model.BLE.CycleComputer
{
    /// <summary>
    /// These are static readonly fields rather than const because a Guid cannot be a C# constant.
    /// As a result they cannot appear in switch case labels or attribute arguments and have to be
    /// compared with Equals or ==. A malformed string in any initializer makes Guid.Parse throw
    /// during type initialization, which surfaces as a TypeInitializationException on the first
    /// access to any member of the class.
    /// </summary>
    public static class CycleComputerBLEUUID
    {
        #region 自転車情報
        /// <summary>
        /// Stands apart from the run that follows: its first field ends in 0400, while the next
        /// entries start at 0800.
        /// </summary>
        public static readonly Guid BikeUUID = Guid.Parse("84ae0400-7a78-11e8-adc0-fa7ae01bbebc");
        /// <summary>
        /// First of a consecutive run from 84ae0800 to 84ae0816, 23 values in hex order, so the
        /// next value after the run is 84ae0817. Each value is spelled out in full, so moving lines
        /// around changes no value.
        /// </summary>
        public static readonly Guid SensorNumberUUID = Guid.Parse("84ae0800-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid SensorDetailsUUID = Guid.Parse("84ae0801-7a78-11e8-adc0-fa7ae01bbebc");
        /// <summary>
        /// These two are custom values in this group and are separate from the standard
        /// ManufacturerNameUUID and ModelNumberUUID further down. Matching a received UUID against
        /// the wrong pair finds nothing.
        /// </summary>
        public static readonly Guid SensorManufacturerNameUUID = Guid.Parse("84ae0802-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid SensorModelNumberUUID = Guid.Parse("84ae0803-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid SensorAddUUID = Guid.Parse("84ae0804-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid SensorDeleteUUID = Guid.Parse("84ae0805-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid SensorSettingsUUID = Guid.Parse("84ae0806-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid BikeToolUUID = Guid.Parse("84ae0807-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid ReSenderANTDeviceUUID = Guid.Parse("84ae0808-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid ReSenderBLEDeviceUUID = Guid.Parse("84ae0809-7a78-11e8-adc0-fa7ae01bbebc");
        /// <summary>
        /// The numbering is hex: after 84ae0809 the run continues with 84ae080a, not 84ae0810. The
        /// decimal-looking 84ae0810 comes six entries later, at BikeInformation1UUID.
        /// </summary>
        public static readonly Guid SpeedPriorityUUID = Guid.Parse("84ae080a-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid GPSUUID = Guid.Parse("84ae080b-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid DisplayUUID = Guid.Parse("84ae080c-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid SoundUUID = Guid.Parse("84ae080d-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid ChainRingUUID = Guid.Parse("84ae080e-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid SprocketGearUUID = Guid.Parse("84ae080f-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid BikeInformation1UUID = Guid.Parse("84ae0810-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid BikeInformation2UUID = Guid.Parse("84ae0811-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid BikeConfigUUID = Guid.Parse("84ae0812-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid FindSensorUUID = Guid.Parse("84ae0813-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid BikeFocusUUID = Guid.Parse("84ae0814-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid LightSensorDetailsUUID = Guid.Parse("84ae0815-7a78-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid SensorDetailsExtendsUUID = Guid.Parse("84ae0816-7a78-11e8-adc0-fa7ae01bbebc");
        #endregion

        #region CycleComputer情報
        /// <summary>
        /// Head of the device group. Its first field 964563a6 differs from the run below, which
        /// holds 14 values from 96459100 to 9645910d.
        /// </summary>
        public static readonly Guid DeviceUUID = Guid.Parse("964563a6-8406-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid StatusUUID = Guid.Parse("96459100-8406-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid ControlUUID = Guid.Parse("96459101-8406-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid BatteryUUID = Guid.Parse("96459102-8406-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid InitializeUUID = Guid.Parse("96459103-8406-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid LogNotificationUUID = Guid.Parse("96459104-8406-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid CurrentPageSetUUID = Guid.Parse("96459105-8406-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid FirmwareUpdateUUID = Guid.Parse("96459106-8406-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid ANCSConfigUUID = Guid.Parse("96459107-8406-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid ANCSforAndroidUUID = Guid.Parse("96459108-8406-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid ApprovalUUID = Guid.Parse("96459109-8406-11e8-adc0-fa7ae01bbebc");
        /// <summary>
        /// The hex step shows again here: 9645910a follows 96459109.
        /// </summary>
        public static readonly Guid HeartBeatUUID = Guid.Parse("9645910a-8406-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid CreateBondUUID = Guid.Parse("9645910b-8406-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid GenericCommunicationUUID = Guid.Parse("9645910c-8406-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid LocationNotificationUUID = Guid.Parse("9645910d-8406-11e8-adc0-fa7ae01bbebc");

        /// <summary>
        /// Unlike the custom values around it, these use the Bluetooth base UUID
        /// 00000000-0000-1000-8000-00805f9b34fb, with a 16-bit assigned number in the low half of
        /// the first field. For example, 0x180A, the standard Device Information service, becomes
        /// 0000180a-0000-1000-8000-00805f9b34fb.
        /// </summary>
        public static readonly Guid DeviceInformationUUID = Guid.Parse("0000180a-0000-1000-8000-00805f9b34fb");
        /// <summary>
        /// Standard Device Information characteristics expanded onto the same base UUID: 0x2A29
        /// manufacturer name, 0x2A28 software revision, 0x2A27 hardware revision, 0x2A24 model
        /// number and 0x2A25 serial number. They are not listed in numeric order.
        /// </summary>
        public static readonly Guid ManufacturerNameUUID = Guid.Parse("00002a29-0000-1000-8000-00805f9b34fb");
        public static readonly Guid SoftwareRevisionUUID = Guid.Parse("00002a28-0000-1000-8000-00805f9b34fb");
        public static readonly Guid HardwareRevisionUUID = Guid.Parse("00002a27-0000-1000-8000-00805f9b34fb");
        public static readonly Guid ModelNumberUUID = Guid.Parse("00002a24-0000-1000-8000-00805f9b34fb");
        public static readonly Guid SerialNumberUUID = Guid.Parse("00002a25-0000-1000-8000-00805f9b34fb");
        /// <summary>
        /// The values are custom again from here on: e2bf8414 heads this subgroup, and the five
        /// entries after it run from e2bf1c00 to e2bf1c04.
        /// </summary>
        public static readonly Guid FileControlUUID = Guid.Parse("e2bf8414-c14b-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid FileListUUID = Guid.Parse("e2bf1c00-c14b-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid FileRemoveUUID = Guid.Parse("e2bf1c01-c14b-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid ReadyUUID = Guid.Parse("e2bf1c02-c14b-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid DownloadUUID = Guid.Parse("e2bf1c03-c14b-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid UploadUUID = Guid.Parse("e2bf1c04-c14b-11e8-adc0-fa7ae01bbebc");
        #endregion

        #region CycleComputerSync情報
        //本体設定情報
        public static readonly Guid SettingUUID = Guid.Parse("98b58765-8101-11e8-adc0-fa7ae01bbebc");
        /// <summary>
        /// First of 19 consecutive values from 98b5ab00 to 98b5ab12, following the 98b58765 head
        /// above. The digits are hex, so ab0a follows ab09 and ab10 follows ab0f.
        /// </summary>
        public static readonly Guid SyvoTorSyncConfigUUID = Guid.Parse("98b5ab00-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid System1ConfigUUID = Guid.Parse("98b5ab01-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid System2ConfigUUID = Guid.Parse("98b5ab02-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid System3ConfigUUID = Guid.Parse("98b5ab03-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid DeviceConfigUUID = Guid.Parse("98b5ab04-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid LogConfigUUID = Guid.Parse("98b5ab05-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid RiderInformationUUID = Guid.Parse("98b5ab06-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid AverageUUID = Guid.Parse("98b5ab07-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid LiveSegmentUUID = Guid.Parse("98b5ab08-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid MMPUUID = Guid.Parse("98b5ab09-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid SyvoTorLoginUUID = Guid.Parse("98b5ab0a-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid TrainingSettingUUID = Guid.Parse("98b5ab0b-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid TrainingAlertUUID = Guid.Parse("98b5ab0c-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid NavigationSettingUUID = Guid.Parse("98b5ab0d-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid AGPSTransferDateUUID = Guid.Parse("98b5ab0e-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid BLEChannelSettingUUID = Guid.Parse("98b5ab0f-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid GPSInformationUUID = Guid.Parse("98b5ab10-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid SyvoTorLogoutUUID = Guid.Parse("98b5ab11-8101-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid SyvoTorNickNameUUID = Guid.Parse("98b5ab12-8101-11e8-adc0-fa7ae01bbebc");

        //CycleMe情報
        public static readonly Guid LivePartnerConfigUUID = Guid.Parse("a9d9ba54-83d7-11e8-adc0-fa7ae01bbebc");
        /// <summary>
        /// Six values from a9d99a00 to a9d99a05, following the a9d9ba54 head above.
        /// </summary>
        public static readonly Guid FindPartnerUUID = Guid.Parse("a9d99a00-83d7-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid PartnerDetailsListUUID = Guid.Parse("a9d99a01-83d7-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid AddPartnerUUID = Guid.Parse("a9d99a02-83d7-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid DeletePartnerUUID = Guid.Parse("a9d99a03-83d7-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid LivePartnerAlertUUID = Guid.Parse("a9d99a04-83d7-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid PartnerSettingsUUID = Guid.Parse("a9d99a05-83d7-11e8-adc0-fa7ae01bbebc");

        //地図情報
        public static readonly Guid MapUUID = Guid.Parse("73bdc596-916a-11e8-adc0-fa7ae01bbebc");
        /// <summary>
        /// Seven values from 73bda300 to 73bda306, following the 73bdc596 head above.
        /// </summary>
        public static readonly Guid ContinentListUUID = Guid.Parse("73bda300-916a-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid AreaDetailListUUID = Guid.Parse("73bda301-916a-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid DeleteAreaUUID = Guid.Parse("73bda302-916a-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid DeleteAllAreaUUID = Guid.Parse("73bda303-916a-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid UpdateAreaUUID = Guid.Parse("73bda304-916a-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid AddAreaUUID = Guid.Parse("73bda305-916a-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid FreeSpaceUUID = Guid.Parse("73bda306-916a-11e8-adc0-fa7ae01bbebc");
        #endregion

        #region Wi-Fi
        /// <summary>
        /// Head of the Wi-Fi group, c06fdf28, followed by four values from c06fdd00 to c06fdd03.
        /// </summary>
        public static readonly Guid WifiSearchUUID = Guid.Parse("c06fdf28-8355-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid FindWifiUUID = Guid.Parse("c06fdd00-8355-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid ConnectWifiUUID = Guid.Parse("c06fdd01-8355-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid RemoveWifiUUID = Guid.Parse("c06fdd02-8355-11e8-adc0-fa7ae01bbebc");
        public static readonly Guid WifiConfigUUID = Guid.Parse("c06fdd03-8355-11e8-adc0-fa7ae01bbebc");
        #endregion
    }
}

#pragma warning disable 1591

namespace DeviceApp.Resource {
    public partial class AppResources {
        
        public static string C008RegisteredPartnerTitle {
            get {
                return ResourceManager.GetString("C008RegisteredPartnerTitle", resourceCulture);
            }
        }
        
        public static string C008SearchingExplain {
            get {
                return ResourceManager.GetString("C008SearchingExplain", resourceCulture);
            }
        }
        
        public static string C008Title {
            get {
                return ResourceManager.GetString("C008Title", resourceCulture);
            }
        }
        
        public static string C008UnregisteredPartnerTitle {
            get {
                return ResourceManager.GetString("C008UnregisteredPartnerTitle", resourceCulture);
            }
        }
        
        public static string C009DeauthWarning {
            get {
                return ResourceManager.GetString("C009DeauthWarning", resourceCulture);
            }
        }
        
        public static string C009RideWithGpsAuth {
            get {
                return ResourceManager.GetString("C009RideWithGpsAuth", resourceCulture);
            }
        }
        
        public static string C009RideWithGpsGetCourse {
            get {
                return ResourceManager.GetString("C009RideWithGpsGetCourse", resourceCulture);
            }
        }
        
        public static string C009RideWithGPSGuide {
            get {
                return ResourceManager.GetString("C009RideWithGPSGuide", resourceCulture);
            }
        }
        
        public static string C009RideWithGpsSetting {
            get {
                return ResourceManager.GetString("C009RideWithGpsSetting", resourceCulture);
            }
        }
        
        public static string C009RideWithGpsUnAuth {
            get {
                return ResourceManager.GetString("C009RideWithGpsUnAuth", resourceCulture);
            }
        }
        
        public static string C009StravaAuth {
            get {
                return ResourceManager.GetString("C009StravaAuth", resourceCulture);
            }
        }
        
        public static string C009StravaFreeMemberPop {
            get {
                return ResourceManager.GetString("C009StravaFreeMemberPop", resourceCulture);
            }
        }
        
        public static string C009StravaGuide {
            get {
                return ResourceManager.GetString("C009StravaGuide", resourceCulture);
            }
        }
        
        public static string C009StravaGuide2 {
            get {
                return ResourceManager.GetString("C009StravaGuide2", resourceCulture);
            }
        }
        
        public static string C009StravaLiveSegment {
            get {
                return ResourceManager.GetString("C009StravaLiveSegment", resourceCulture);
            }
        }
        
        public static string C009StravaRoute {
            get {
                return ResourceManager.GetString("C009StravaRoute", resourceCulture);
            }
        }
        
        public static string C009StravaSetting {
            get {
                return ResourceManager.GetString("C009StravaSetting", resourceCulture);
            }
        }
        
        public static string C009StravaUnAuth {
            get {
                return ResourceManager.GetString("C009StravaUnAuth", resourceCulture);
            }
        }
        
        public static string C009Title {
            get {
                return ResourceManager.GetString("C009Title", resourceCulture);
            }
        }
        
        public static string C009TrainingPeaksAuth {
            get {
                return ResourceManager.GetString("C009TrainingPeaksAuth", resourceCulture);
            }
        }
        
        public static string C009TrainingPeaksGetMenu {
            get {
                return ResourceManager.GetString("C009TrainingPeaksGetMenu", resourceCulture);
            }
        }
        
        public static string C009TrainingPeaksGuide {
            get {
                return ResourceManager.GetString("C009TrainingPeaksGuide", resourceCulture);
            }
        }
        
        public static string C009TrainingPeaksGuide2 {
            get {
                return ResourceManager.GetString("C009TrainingPeaksGuide2", resourceCulture);
            }
        }
        
        public static string C009TrainingPeaksSetting {
            get {
                return ResourceManager.GetString("C009TrainingPeaksSetting", resourceCulture);
            }
        }
        
        public static string C009UseChrome {
            get {
                return ResourceManager.GetString("C009UseChrome", resourceCulture);
            }
        }
        
        public static string C009Warning {
            get {
                return ResourceManager.GetString("C009Warning", resourceCulture);
            }
        }
        
        public static string C010DownloadedMap {
            get {
                return ResourceManager.GetString("C010DownloadedMap", resourceCulture);
            }
        }
        
        public static string C010FreeSpace {
            get {
                return ResourceManager.GetString("C010FreeSpace", resourceCulture);
            }
        }
        
        public static string C010NextWithoutAdding {
            get {
                return ResourceManager.GetString("C010NextWithoutAdding", resourceCulture);
            }
        }
        
        public static string C011ConfirmDeleteMapArea {
            get {
                return ResourceManager.GetString("C011ConfirmDeleteMapArea", resourceCulture);
            }
        }
        
        public static string C011ConfirmDeleteMapCount {
            get {
                return ResourceManager.GetString("C011ConfirmDeleteMapCount", resourceCulture);
            }
        }
        
        public static string C011ConnectingWifiFailed {
            get {
                return ResourceManager.GetString("C011ConnectingWifiFailed", resourceCulture);
            }
        }
        
        public static string C011DeleteMapAll {
            get {
                return ResourceManager.GetString("C011DeleteMapAll", resourceCulture);
            }
        }
        
        public static string C011DeleteMapFailed {
            get {
                return ResourceManager.GetString("C011DeleteMapFailed", resourceCulture);
            }
        }
        
        public static string C011DwonloadMapFailed {
            get {
                return ResourceManager.GetString("C011DwonloadMapFailed", resourceCulture);
            }
        }
        
        public static string C011MapDeleted {
            get {
                return ResourceManager.GetString("C011MapDeleted", resourceCulture);
            }
        }
        
        public static string C011StorageSpaceInsufficient {
            get {
                return ResourceManager.GetString("C011StorageSpaceInsufficient", resourceCulture);
            }
        }
        
        public static string C011UpdateMapFailed {
            get {
                return ResourceManager.GetString("C011UpdateMapFailed", resourceCulture);
            }
        }
        
        public static string C011UpdateMapStart {
            get {
                return ResourceManager.GetString("C011UpdateMapStart", resourceCulture);
            }
        }
        
        public static string C012FreeSpaceOnCyCom {
            get {
                return ResourceManager.GetString("C012FreeSpaceOnCyCom", resourceCulture);
            }
        }
        
        public static string C012SelectContinet {
            get {
                return ResourceManager.GetString("C012SelectContinet", resourceCulture);
            }
        }
        
        public static string C013ConfirmDownloadMapArea {
            get {
                return ResourceManager.GetString("C013ConfirmDownloadMapArea", resourceCulture);
            }
        }
        
        public static string C013ConfirmDownloadMapCount {
            get {
                return ResourceManager.GetString("C013ConfirmDownloadMapCount", resourceCulture);
            }
        }
        
        public static string C013DownloadMapAll {
            get {
                return ResourceManager.GetString("C013DownloadMapAll", resourceCulture);
            }
        }
        
        public static string C013DownloadMapSelect {
            get {
                return ResourceManager.GetString("C013DownloadMapSelect", resourceCulture);
            }
        }
        
        public static string C013DownloadMapStart {
            get {
                return ResourceManager.GetString("C013DownloadMapStart", resourceCulture);
            }
        }
        
        public static string C013NoMapDownload {
            get {
                return ResourceManager.GetString("C013NoMapDownload", resourceCulture);
            }
        }
        
        public static string C014Explain {
            get {
                return ResourceManager.GetString("C014Explain", resourceCulture);
            }
        }
        
        public static string C014Title {
            get {
                return ResourceManager.GetString("C014Title", resourceCulture);
            }
        }
        
        public static string C014UseAGPS {
            get {
                return ResourceManager.GetString("C014UseAGPS", resourceCulture);
            }
        }
        
        public static string C015ANCSPermissionOnForiOS13 {
            get {
                return ResourceManager.GetString("C015ANCSPermissionOnForiOS13", resourceCulture);
            }
        }
        
        public static string C015AndroidSetting {
            get {
                return ResourceManager.GetString("C015AndroidSetting", resourceCulture);
            }
        }
        
        public static string C015CategoryCall {
            get {
                return ResourceManager.GetString("C015CategoryCall", resourceCulture);
            }
        }
        
        public static string C015CategoryMessage {
            get {
                return ResourceManager.GetString("C015CategoryMessage", resourceCulture);
            }
        }
        
        public static string C015CategoryOther {
            get {
                return ResourceManager.GetString("C015CategoryOther", resourceCulture);
            }
        }
        
        public static string C015CategorySchedule {
            get {
                return ResourceManager.GetString("C015CategorySchedule", resourceCulture);
            }
        }
        
        public static string C015CategorySNS {
            get {
                return ResourceManager.GetString("C015CategorySNS", resourceCulture);
            }
        }
        
        public static string C015CheckTheFollowing {
            get {
                return ResourceManager.GetString("C015CheckTheFollowing", resourceCulture);
            }
        }
        
        public static string C015DeviceInformationPath {
            get {
                return ResourceManager.GetString("C015DeviceInformationPath", resourceCulture);
            }
        }
        
        public static string C015DeviceNotify {
            get {
                return ResourceManager.GetString("C015DeviceNotify", resourceCulture);
            }
        }
        
        public static string C015Explain {
            get {
                return ResourceManager.GetString("C015Explain", resourceCulture);
            }
        }
        
        public static string C015iMessage {
            get {
                return ResourceManager.GetString("C015iMessage", resourceCulture);
            }
        }
        
        public static string C015Message {
            get {
                return ResourceManager.GetString("C015Message", resourceCulture);
            }
        }
        
        public static string C015NotifyContent {
            get {
                return ResourceManager.GetString("C015NotifyContent", resourceCulture);
            }
        }
        
        public static string C015NotiticationsNeedConnection {
            get {
                return ResourceManager.GetString("C015NotiticationsNeedConnection", resourceCulture);
            }
        }
        
        public static string C015PhoneCall {
            get {
                return ResourceManager.GetString("C015PhoneCall", resourceCulture);
            }
        }
        
        public static string C015Title {
            get {
                return ResourceManager.GetString("C015Title", resourceCulture);
            }
        }
        
        public static string C016AskFWUpdate {
            get {
                return ResourceManager.GetString("C016AskFWUpdate", resourceCulture);
            }
        }
        
        public static string C016AskFWUpdateForDebug {
            get {
                return ResourceManager.GetString("C016AskFWUpdateForDebug", resourceCulture);
            }
        }
        
        public static string C016ConfirmVeriServerForDebug {
            get {
                return ResourceManager.GetString("C016ConfirmVeriServerForDebug", resourceCulture);
            }
        }
        
        public static string C016CurrentFirmwareVersion {
            get {
                return ResourceManager.GetString("C016CurrentFirmwareVersion", resourceCulture);
            }
        }
        
        public static string C016PopupStartUpdate {
            get {
                return ResourceManager.GetString("C016PopupStartUpdate", resourceCulture);
            }
        }
        
        public static string C016PopupWifiNotConnect {
            get {
                return ResourceManager.GetString("C016PopupWifiNotConnect", resourceCulture);
            }
        }
        
        public static string C016UpdateFirmwareVersion {
            get {
                return ResourceManager.GetString("C016UpdateFirmwareVersion", resourceCulture);
            }
        }
        
        public static string C016UpdateLatestFirmware {
            get {
                return ResourceManager.GetString("C016UpdateLatestFirmware", resourceCulture);
            }
        }
        
        public static string C016WifiSetting {
            get {
                return ResourceManager.GetString("C016WifiSetting", resourceCulture);
            }
        }
        
        public static string C017BatteryRemain {
            get {
                return ResourceManager.GetString("C017BatteryRemain", resourceCulture);
            }
        }
        
        public static string C017ModelName {
            get {
                return ResourceManager.GetString("C017ModelName", resourceCulture);
            }
        }
        
        public static string C017SerialNumber {
            get {
                return ResourceManager.GetString("C017SerialNumber", resourceCulture);
            }
        }
        
        public static string C017SystemVersion {
            get {
                return ResourceManager.GetString("C017SystemVersion", resourceCulture);
            }
        }
        
        public static string C017Title {
            get {
                return ResourceManager.GetString("C017Title", resourceCulture);
            }
        }
        
        public static string C018OverrideExplain {
            get {
                return ResourceManager.GetString("C018OverrideExplain", resourceCulture);
            }
        }
        
        public static string C018SetupExplain {
            get {
                return ResourceManager.GetString("C018SetupExplain", resourceCulture);
            }
        }
        
        public static string C018SetupFromBeginning {
            get {
                return ResourceManager.GetString("C018SetupFromBeginning", resourceCulture);
            }
        }
        
        public static string C018TakeOverSetup {
            get {
                return ResourceManager.GetString("C018TakeOverSetup", resourceCulture);
            }
        }
        
        public static string C018Title {
            get {
                return ResourceManager.GetString("C018Title", resourceCulture);
            }
        }
        
        public static string C019DeleteConfirmPopup {
            get {
                return ResourceManager.GetString("C019DeleteConfirmPopup", resourceCulture);
            }
        }
        
        public static string C019LastestUpdatedDate {
            get {
                return ResourceManager.GetString("C019LastestUpdatedDate", resourceCulture);
            }
        }
        
        public static string C019SetupConfirmPopup {
            get {
                return ResourceManager.GetString("C019SetupConfirmPopup", resourceCulture);
            }
        }
        
        public static string C019SetupExecute {
            get {
                return ResourceManager.GetString("C019SetupExecute", resourceCulture);
            }
        }
        
        public static string C019SetupFinishedPopup {
            get {
                return ResourceManager.GetString("C019SetupFinishedPopup", resourceCulture);
            }
        }
        
        public static string C019Title {
            get {
                return ResourceManager.GetString("C019Title", resourceCulture);
            }
        }
        
        public static string C020AutoTimeZone {
            get {
                return ResourceManager.GetString("C020AutoTimeZone", resourceCulture);
            }
        }
        
        public static string C020Language {
            get {
                return ResourceManager.GetString("C020Language", resourceCulture);
            }
        }
        
        public static string C020Title {
            get {
                return ResourceManager.GetString("C020Title", resourceCulture);
            }
        }
        
        public static string C022NotSetupBtn {
            get {
                return ResourceManager.GetString("C022NotSetupBtn", resourceCulture);
            }
        }
        
        public static string C022NotSetupExplain {
            get {
                return ResourceManager.GetString("C022NotSetupExplain", resourceCulture);
            }
        }
        
        public static string C022SetupBtn {
            get {
                return ResourceManager.GetString("C022SetupBtn", resourceCulture);
            }
        }
        
        public static string C022SetupExplain {
            get {
                return ResourceManager.GetString("C022SetupExplain", resourceCulture);
            }
        }
        
        public static string C023AddSensor {
            get {
                return ResourceManager.GetString("C023AddSensor", resourceCulture);
            }
        }
        
        public static string C023AddSensorFailedPopup {
            get {
                return ResourceManager.GetString("C023AddSensorFailedPopup", resourceCulture);
            }
        }
        
        public static string C023Explain {
            get {
                return ResourceManager.GetString("C023Explain", resourceCulture);
            }
        }
        
        public static string C023RegisteredSensor {
            get {
                return ResourceManager.GetString("C023RegisteredSensor", resourceCulture);
            }
        }
        
        public static string C023SearchAgain {
            get {
                return ResourceManager.GetString("C023SearchAgain", resourceCulture);
            }
        }
        
        public static string C023SearchingExplain {
            get {
                return ResourceManager.GetString("C023SearchingExplain", resourceCulture);
            }
        }
        
        public static string C023Title {
            get {
                return ResourceManager.GetString("C023Title", resourceCulture);
            }
        }
        
        public static string C023UnregisteredSensor {
            get {
                return ResourceManager.GetString("C023UnregisteredSensor", resourceCulture);
            }
        }
        
        public static string C024Registered {
            get {
                return ResourceManager.GetString("C024Registered", resourceCulture);
            }
        }
        
        public static string C024RegisteredExplain {
            get {
                return ResourceManager.GetString("C024RegisteredExplain", resourceCulture);
            }
        }
        
        public static string C025SkipWifiSetting {
            get {
                return ResourceManager.GetString("C025SkipWifiSetting", resourceCulture);
            }
        }
        
        public static string C025StartWifiSetting {
            get {
                return ResourceManager.GetString("C025StartWifiSetting", resourceCulture);
            }
        }
        
        public static string C026ConnectingAccessPoint {
            get {
                return ResourceManager.GetString("C026ConnectingAccessPoint", resourceCulture);
            }
        }
        
        public static string C026DeleteConfirmPopup {
            get {
                return ResourceManager.GetString("C026DeleteConfirmPopup", resourceCulture);
            }
        }
        
        public static string C026DetectedAccessPoint {
            get {
                return ResourceManager.GetString("C026DetectedAccessPoint", resourceCulture);
            }
        }
        
        public static string C026SavedAccessPoint {
            get {
                return ResourceManager.GetString("C026SavedAccessPoint", resourceCulture);
            }
        }
        
        public static string C027EnterPassword {
            get {
                return ResourceManager.GetString("C027EnterPassword", resourceCulture);
            }
        }
        
        public static string C027MessageEnterPassword {
            get {
                return ResourceManager.GetString("C027MessageEnterPassword", resourceCulture);
            }
        }
        
        public static string C029ListHeader {
            get {
                return ResourceManager.GetString("C029ListHeader", resourceCulture);
            }
        }
        
        public static string C030PageSetSelect {
            get {
                return ResourceManager.GetString("C030PageSetSelect", resourceCulture);
            }
        }
        
        public static string C032FilterOFF {
            get {
                return ResourceManager.GetString("C032FilterOFF", resourceCulture);
            }
        }
        
        public static string C032FilterON {
            get {
                return ResourceManager.GetString("C032FilterON", resourceCulture);
            }
        }
        
        public static string C032Sample {
            get {
                return ResourceManager.GetString("C032Sample", resourceCulture);
            }
        }
        
        public static string C033ClearButton {
            get {
                return ResourceManager.GetString("C033ClearButton", resourceCulture);
            }
        }
        
        public static string C033ConfirmButton {
            get {
                return ResourceManager.GetString("C033ConfirmButton", resourceCulture);
            }
        }
        
        public static string C033GraphMenuEfficiency {
            get {
                return ResourceManager.GetString("C033GraphMenuEfficiency", resourceCulture);
            }
        }
        
        public static string C033GraphMenuGearChart {
            get {
                return ResourceManager.GetString("C033GraphMenuGearChart", resourceCulture);
            }
        }
        
        public static string C033GraphMenuPedalingChart {
            get {
                return ResourceManager.GetString("C033GraphMenuPedalingChart", resourceCulture);
            }
        }
        
        public static string C033GraphMenuSegmentProfile {
            get {
                return ResourceManager.GetString("C033GraphMenuSegmentProfile", resourceCulture);
            }
        }
        
        public static string C033Header {
            get {
                return ResourceManager.GetString("C033Header", resourceCulture);
            }
        }
        
        public static string C033ItemSelection {
            get {
                return ResourceManager.GetString("C033ItemSelection", resourceCulture);
            }
        }
        
        public static string C033Number {
            get {
                return ResourceManager.GetString("C033Number", resourceCulture);
            }
        }
        
        public static string C033NumberMenuHeader {
            get {
                return ResourceManager.GetString("C033NumberMenuHeader", resourceCulture);
            }
        }
        
        public static string C033NumMenuAltitude {
            get {
                return ResourceManager.GetString("C033NumMenuAltitude", resourceCulture);
            }
        }
        
        public static string C033NumMenuCalories {
            get {
                return ResourceManager.GetString("C033NumMenuCalories", resourceCulture);
            }
        }
        
        public static string C033NumMenuClockTime {
            get {
                return ResourceManager.GetString("C033NumMenuClockTime", resourceCulture);
            }
        }
        
        public static string C033NumMenuLivePartner {
            get {
                return ResourceManager.GetString("C033NumMenuLivePartner", resourceCulture);
            }
        }
        
        public static string C033NumMenuPedalingL {
            get {
                return ResourceManager.GetString("C033NumMenuPedalingL", resourceCulture);
            }
        }
        
        public static string C033NumMenuPedalingLEfficiency {
            get {
                return ResourceManager.GetString("C033NumMenuPedalingLEfficiency", resourceCulture);
            }
        }
        
        public static string C033NumMenuPedalingLR {
            get {
                return ResourceManager.GetString("C033NumMenuPedalingLR", resourceCulture);
            }
        }
        
        public static string C033NumMenuPedalingLRBalance {
            get {
                return ResourceManager.GetString("C033NumMenuPedalingLRBalance", resourceCulture);
            }
        }
        
        public static string C033NumMenuPedalingLREfficiency {
            get {
                return ResourceManager.GetString("C033NumMenuPedalingLREfficiency", resourceCulture);
            }
        }
        
        public static string C033NumMenuPedalingR {
            get {
                return ResourceManager.GetString("C033NumMenuPedalingR", resourceCulture);
            }
        }
        
        public static string C033NumMenuPedalingREfficiency {
            get {
                return ResourceManager.GetString("C033NumMenuPedalingREfficiency", resourceCulture);
            }
        }
        
        public static string C033NumMenuRoadSurface {
            get {
                return ResourceManager.GetString("C033NumMenuRoadSurface", resourceCulture);
            }
        }
        
        public static string C033NumMenuTorqueEffectiveness {
            get {
                return ResourceManager.GetString("C033NumMenuTorqueEffectiveness", resourceCulture);
            }
        }
        
        public static string C033NumMenuTorqueL {
            get {
                return ResourceManager.GetString("C033NumMenuTorqueL", resourceCulture);
            }
        }
        
        public static string C033NumMenuTorqueLR {
            get {
                return ResourceManager.GetString("C033NumMenuTorqueLR", resourceCulture);
            }
        }
        
        public static string C033NumMenuTorqueR {
            get {
                return ResourceManager.GetString("C033NumMenuTorqueR", resourceCulture);
            }
        }
        
        public static string C033SelectLayoutPatternButton {
            get {
                return ResourceManager.GetString("C033SelectLayoutPatternButton", resourceCulture);
            }
        }
        
        public static string C033SelectLayoutPatternPopup {
            get {
                return ResourceManager.GetString("C033SelectLayoutPatternPopup", resourceCulture);
            }
        }
        
        public static string C033Title {
            get {
                return ResourceManager.GetString("C033Title", resourceCulture);
            }
        }
        
        public static string C034DivisionNumber {
            get {
                return ResourceManager.GetString("C034DivisionNumber", resourceCulture);
            }
        }
        
        public static string C034Title {
            get {
                return ResourceManager.GetString("C034Title", resourceCulture);
            }
        }
        
        public static string C035Guide {
            get {
                return ResourceManager.GetString("C035Guide", resourceCulture);
            }
        }
        
        public static string C035Title {
            get {
                return ResourceManager.GetString("C035Title", resourceCulture);
            }
        }
        
        public static string C036Title {
            get {
                return ResourceManager.GetString("C036Title", resourceCulture);
            }
        }
        
        public static string C037Title {
            get {
                return ResourceManager.GetString("C037Title", resourceCulture);
            }
        }
        
        public static string C038Title {
            get {
                return ResourceManager.GetString("C038Title", resourceCulture);
            }
        }
        
        public static string C039DidntFindResults {
            get {
                return ResourceManager.GetString("C039DidntFindResults", resourceCulture);
            }
        }
        
        public static string C040AddSensor {
            get {
                return ResourceManager.GetString("C040AddSensor", resourceCulture);
            }
        }
        
        public static string C040AntCadence {
            get {
                return ResourceManager.GetString("C040AntCadence", resourceCulture);
            }
        }
        
        public static string C040AntHeartbeatSensor {
            get {
                return ResourceManager.GetString("C040AntHeartbeatSensor", resourceCulture);
            }
        }
        
        public static string C040AntPowermeter {
            get {
                return ResourceManager.GetString("C040AntPowermeter", resourceCulture);
            }
        }
        
        public static string C040AntShifter {
            get {
                return ResourceManager.GetString("C040AntShifter", resourceCulture);
            }
        }
        
        public static string C040AntSmartTrainer {
            get {
                return ResourceManager.GetString("C040AntSmartTrainer", resourceCulture);
            }
        }
        
        public static string C040AntSpeed {
            get {
                return ResourceManager.GetString("C040AntSpeed", resourceCulture);
            }
        }
        
        public static string C040AntSpeedCadence {
            get {
                return ResourceManager.GetString("C040AntSpeedCadence", resourceCulture);
            }
        }
        
        public static string C040BleHeartbeatSensor {
            get {
                return ResourceManager.GetString("C040BleHeartbeatSensor", resourceCulture);
            }
        }
        
        public static string C040Di2 {
            get {
                return ResourceManager.GetString("C040Di2", resourceCulture);
            }
        }
        
        public static string C040PedalingMonitorSensorLeft {
            get {
                return ResourceManager.GetString("C040PedalingMonitorSensorLeft", resourceCulture);
            }
        }
        
        public static string C040PedalingMonitorSensorRight {
            get {
                return ResourceManager.GetString("C040PedalingMonitorSensorRight", resourceCulture);
            }
        }
        
        public static string C041AutoZeroPointProofreading {
            get {
                return ResourceManager.GetString("C041AutoZeroPointProofreading", resourceCulture);
            }
        }
        
        public static string C041BatteryStatusCharging {
            get {
                return ResourceManager.GetString("C041BatteryStatusCharging", resourceCulture);
            }
        }
        
        public static string C041BatteryStatusCritical {
            get {
                return ResourceManager.GetString("C041BatteryStatusCritical", resourceCulture);
            }
        }
        
        public static string C041BatteryStatusGood {
            get {
                return ResourceManager.GetString("C041BatteryStatusGood", resourceCulture);
            }
        }
        
        public static string C041BatteryStatusInvalid {
            get {
                return ResourceManager.GetString("C041BatteryStatusInvalid", resourceCulture);
            }
        }
        
        public static string C041BatteryStatusLow {
            get {
                return ResourceManager.GetString("C041BatteryStatusLow", resourceCulture);
            }
        }
        
        public static string C041BatteryStatusNew {
            get {
                return ResourceManager.GetString("C041BatteryStatusNew", resourceCulture);
            }
        }
        
        public static string C041BatteryStatusNotCompatible {
            get {
                return ResourceManager.GetString("C041BatteryStatusNotCompatible", resourceCulture);
            }
        }
        
        public static string C041BatteryStatusOK {
            get {
                return ResourceManager.GetString("C041BatteryStatusOK", resourceCulture);
            }
        }
        
        public static string C041BatteryStatusUnknown {
            get {
                return ResourceManager.GetString("C041BatteryStatusUnknown", resourceCulture);
            }
        }
        
        public static string C041CannotDeleteCa600NotConnected {
            get {
                return ResourceManager.GetString("C041CannotDeleteCa600NotConnected", resourceCulture);
            }
        }
        
        public static string C041DelectSensor {
            get {
                return ResourceManager.GetString("C041DelectSensor", resourceCulture);
            }
        }
        
        public static string C041DeleteSensorExplain {
            get {
                return ResourceManager.GetString("C041DeleteSensorExplain", resourceCulture);
            }
        }
        
        public static string C041FrontAjustment {
            get {
                return ResourceManager.GetString("C041FrontAjustment", resourceCulture);
            }
        }
        
        public static string C041ManufactureId {
            get {
                return ResourceManager.GetString("C041ManufactureId", resourceCulture);
            }
        }
        
        public static string C041RearAjustment {
            get {
                return ResourceManager.GetString("C041RearAjustment", resourceCulture);
            }
        }
        
        public static string C042LeftBalanceSetting {
            get {
                return ResourceManager.GetString("C042LeftBalanceSetting", resourceCulture);
            }
        }
        
        public static string C045ChainRingTitle {
            get {
                return ResourceManager.GetString("C045ChainRingTitle", resourceCulture);
            }
        }
        
        public static string C045SprocketsTitle {
            get {
                return ResourceManager.GetString("C045SprocketsTitle", resourceCulture);
            }
        }
        
        public static string C051DateTimeUnit {
            get {
                return ResourceManager.GetString("C051DateTimeUnit", resourceCulture);
            }
        }
        
        public static string C054VOTwoMaxUnit {
            get {
                return ResourceManager.GetString("C054VOTwoMaxUnit", resourceCulture);
            }
        }
        
        public static string C058CertificatingAccount {
            get {
                return ResourceManager.GetString("C058CertificatingAccount", resourceCulture);
            }
        }
        
        public static string C059CurrentSettingExplain {
            get {
                return ResourceManager.GetString("C059CurrentSettingExplain", resourceCulture);
            }
        }
        
        public static string C059DefaultLayoutExplain {
            get {
                return ResourceManager.GetString("C059DefaultLayoutExplain", resourceCulture);
            }
        }
        
        public static string C059KeepCurrentSetting {
            get {
                return ResourceManager.GetString("C059KeepCurrentSetting", resourceCulture);
            }
        }
        
        public static string C059SelectFromDefaultLayout {
            get {
                return ResourceManager.GetString("C059SelectFromDefaultLayout", resourceCulture);
            }
        }
        
        public static string C059Title {
            get {
                return ResourceManager.GetString("C059Title", resourceCulture);
            }
        }
        
        public static string C060Explanation {
            get {
                return ResourceManager.GetString("C060Explanation", resourceCulture);
            }
        }
        
        public static string C060Supplement {
            get {
                return ResourceManager.GetString("C060Supplement", resourceCulture);
            }
        }
        
        public static string C060Title {
            get {
                return ResourceManager.GetString("C060Title", resourceCulture);
            }
        }
        
        public static string C061Title {
            get {
                return ResourceManager.GetString("C061Title", resourceCulture);
            }
        }
        
        public static string CA500BatteryLevelIsLowPleaseCharge {
            get {
                return ResourceManager.GetString("CA500BatteryLevelIsLowPleaseCharge", resourceCulture);
            }
        }
        
        public static string CA600DisconnectWizardEnds {
            get {
                return ResourceManager.GetString("CA600DisconnectWizardEnds", resourceCulture);
            }
        }
        
        public static string CA600SettingFailure {
            get {
                return ResourceManager.GetString("CA600SettingFailure", resourceCulture);
            }
        }
        
        public static string Cadence {
            get {
                return ResourceManager.GetString("Cadence", resourceCulture);
            }
        }
        
        public static string Cadence_Label {
            get {
                return ResourceManager.GetString("Cadence_Label", resourceCulture);
            }
        }
        
        public static string CadenceAlert {
            get {
                return ResourceManager.GetString("CadenceAlert", resourceCulture);
            }
        }
        
        public static string CadenceHigh {
            get {
                return ResourceManager.GetString("CadenceHigh", resourceCulture);
            }
        }
        
        public static string CadenceLapAvg {
            get {
                return ResourceManager.GetString("CadenceLapAvg", resourceCulture);
            }
        }
        
        public static string CadenceLapMax {
            get {
                return ResourceManager.GetString("CadenceLapMax", resourceCulture);
            }
        }
        
        public static string CadenceLastLapAvg {
            get {
                return ResourceManager.GetString("CadenceLastLapAvg", resourceCulture);
            }
        }
        
        public static string CadenceLastLapMax {
            get {
                return ResourceManager.GetString("CadenceLastLapMax", resourceCulture);
            }
        }
        
        public static string CadenceLow {
            get {
                return ResourceManager.GetString("CadenceLow", resourceCulture);
            }
        }
        
        public static string CadenceNSecAvg {
            get {
                return ResourceManager.GetString("CadenceNSecAvg", resourceCulture);
            }
        }
        
        public static string CadenceWOAvg {
            get {
                return ResourceManager.GetString("CadenceWOAvg", resourceCulture);
            }
        }
        
        public static string CadenceWOMax {
            get {
                return ResourceManager.GetString("CadenceWOMax", resourceCulture);
            }
        }
        
        public static string Calibrate {
            get {
                return ResourceManager.GetString("Calibrate", resourceCulture);
            }
        }
        
        public static string CalibrateLR {
            get {
                return ResourceManager.GetString("CalibrateLR", resourceCulture);
            }
        }
        
        public static string Calibration {
            get {
                return ResourceManager.GetString("Calibration", resourceCulture);
            }
        }
        
        public static string CalibrationApplied {
            get {
                return ResourceManager.GetString("CalibrationApplied", resourceCulture);
            }
        }
        
        public static string CalibrationCanceled {
            get {
                return ResourceManager.GetString("CalibrationCanceled", resourceCulture);
            }
        }
        
        public static string CalibrationCompleted {
            get {
                return ResourceManager.GetString("CalibrationCompleted", resourceCulture);
            }
        }
        
        public static string CalibrationPrecisionZero {
            get {
                return ResourceManager.GetString("CalibrationPrecisionZero", resourceCulture);
            }
        }
        
        public static string CalibrationProcessing {
            get {
                return ResourceManager.GetString("CalibrationProcessing", resourceCulture);
            }
        }
        
        public static string CalibrationRadial {
            get {
                return ResourceManager.GetString("CalibrationRadial", resourceCulture);
            }
        }
        
        public static string CalibrationResult {
            get {
                return ResourceManager.GetString("CalibrationResult", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591

namespace DeviceApp.Resource {
    using System;
    
    
    public partial class AppResources {
        
        public static string S006FirmVersion {
            get {
                return ResourceManager.GetString("S006FirmVersion", resourceCulture);
            }
        }
        
        public static string S006hrdVersion {
            get {
                return ResourceManager.GetString("S006hrdVersion", resourceCulture);
            }
        }
        
        public static string S006Mode {
            get {
                return ResourceManager.GetString("S006Mode", resourceCulture);
            }
        }
        
        public static string S006Title {
            get {
                return ResourceManager.GetString("S006Title", resourceCulture);
            }
        }
        
        public static string S007BatteryOperateTime {
            get {
                return ResourceManager.GetString("S007BatteryOperateTime", resourceCulture);
            }
        }
        
        public static string S007BatteryVolt {
            get {
                return ResourceManager.GetString("S007BatteryVolt", resourceCulture);
            }
        }
        
        public static string S007DFUMode {
            get {
                return ResourceManager.GetString("S007DFUMode", resourceCulture);
            }
        }
        
        public static string S007DiagnosticInfo {
            get {
                return ResourceManager.GetString("S007DiagnosticInfo", resourceCulture);
            }
        }
        
        public static string S007DiagnoticeTitle {
            get {
                return ResourceManager.GetString("S007DiagnoticeTitle", resourceCulture);
            }
        }
        
        public static string S007GetDateTime {
            get {
                return ResourceManager.GetString("S007GetDateTime", resourceCulture);
            }
        }
        
        public static string S007Magnet {
            get {
                return ResourceManager.GetString("S007Magnet", resourceCulture);
            }
        }
        
        public static string S007MagnetCalibrated {
            get {
                return ResourceManager.GetString("S007MagnetCalibrated", resourceCulture);
            }
        }
        
        public static string S007MessageBattery {
            get {
                return ResourceManager.GetString("S007MessageBattery", resourceCulture);
            }
        }
        
        public static string S007MessageCalibration {
            get {
                return ResourceManager.GetString("S007MessageCalibration", resourceCulture);
            }
        }
        
        public static string S007MessageNoProblem {
            get {
                return ResourceManager.GetString("S007MessageNoProblem", resourceCulture);
            }
        }
        
        public static string S007NotMagnetCalibrated {
            get {
                return ResourceManager.GetString("S007NotMagnetCalibrated", resourceCulture);
            }
        }
        
        public static string S007SummeryTitle {
            get {
                return ResourceManager.GetString("S007SummeryTitle", resourceCulture);
            }
        }
        
        public static string S007Title {
            get {
                return ResourceManager.GetString("S007Title", resourceCulture);
            }
        }
        
        public static string S007TotalTime {
            get {
                return ResourceManager.GetString("S007TotalTime", resourceCulture);
            }
        }
        
        public static string SaddleHeight {
            get {
                return ResourceManager.GetString("SaddleHeight", resourceCulture);
            }
        }
        
        public static string SaddleSetback {
            get {
                return ResourceManager.GetString("SaddleSetback", resourceCulture);
            }
        }
        
        public static string Satellite {
            get {
                return ResourceManager.GetString("Satellite", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SaveBeforeClosing {
            get {
                return ResourceManager.GetString("SaveBeforeClosing", resourceCulture);
            }
        }
        
        public static string SBT_LT80 {
            get {
                return ResourceManager.GetString("SBT_LT80", resourceCulture);
            }
        }
        
        public static string SBT_LT91 {
            get {
                return ResourceManager.GetString("SBT_LT91", resourceCulture);
            }
        }
        
        public static string SBT_PM80 {
            get {
                return ResourceManager.GetString("SBT_PM80", resourceCulture);
            }
        }
        
        public static string SBT_PM91 {
            get {
                return ResourceManager.GetString("SBT_PM91", resourceCulture);
            }
        }
        
        public static string SBT_PM9100C {
            get {
                return ResourceManager.GetString("SBT_PM9100C", resourceCulture);
            }
        }
        
        public static string SBT_PMLTC {
            get {
                return ResourceManager.GetString("SBT_PMLTC", resourceCulture);
            }
        }
        
        public static string SBT_PMRTC {
            get {
                return ResourceManager.GetString("SBT_PMRTC", resourceCulture);
            }
        }
        
        public static string Scale {
            get {
                return ResourceManager.GetString("Scale", resourceCulture);
            }
        }
        
        public static string ScatterChart {
            get {
                return ResourceManager.GetString("ScatterChart", resourceCulture);
            }
        }
        
        public static string ScrollLeft {
            get {
                return ResourceManager.GetString("ScrollLeft", resourceCulture);
            }
        }
        
        public static string ScrollRight {
            get {
                return ResourceManager.GetString("ScrollRight", resourceCulture);
            }
        }
        
        public static string SeaLevelPressure {
            get {
                return ResourceManager.GetString("SeaLevelPressure", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        public static string Searching {
            get {
                return ResourceManager.GetString("Searching", resourceCulture);
            }
        }
        
        public static string Sec {
            get {
                return ResourceManager.GetString("Sec", resourceCulture);
            }
        }
        
        public static string sec15 {
            get {
                return ResourceManager.GetString("sec15", resourceCulture);
            }
        }
        
        public static string sec30 {
            get {
                return ResourceManager.GetString("sec30", resourceCulture);
            }
        }
        
        public static string Second {
            get {
                return ResourceManager.GetString("Second", resourceCulture);
            }
        }
        
        public static string Seconds {
            get {
                return ResourceManager.GetString("Seconds", resourceCulture);
            }
        }
        
        public static string Segment {
            get {
                return ResourceManager.GetString("Segment", resourceCulture);
            }
        }
        
        public static string SegmentAlert {
            get {
                return ResourceManager.GetString("SegmentAlert", resourceCulture);
            }
        }
        
        public static string SegmentCountDown {
            get {
                return ResourceManager.GetString("SegmentCountDown", resourceCulture);
            }
        }
        
        public static string SegmentDistance {
            get {
                return ResourceManager.GetString("SegmentDistance", resourceCulture);
            }
        }
        
        public static string SegmentElevationGain {
            get {
                return ResourceManager.GetString("SegmentElevationGain", resourceCulture);
            }
        }
        
        public static string SegmentList {
            get {
                return ResourceManager.GetString("SegmentList", resourceCulture);
            }
        }
        
        public static string SegmentNoMessage {
            get {
                return ResourceManager.GetString("SegmentNoMessage", resourceCulture);
            }
        }
        
        public static string SegmentNoMessageMile {
            get {
                return ResourceManager.GetString("SegmentNoMessageMile", resourceCulture);
            }
        }
        
        public static string SegmentProfile {
            get {
                return ResourceManager.GetString("SegmentProfile", resourceCulture);
            }
        }
        
        public static string SegmentToastTitleGoal {
            get {
                return ResourceManager.GetString("SegmentToastTitleGoal", resourceCulture);
            }
        }
        
        public static string SegmentToastTitleStart {
            get {
                return ResourceManager.GetString("SegmentToastTitleStart", resourceCulture);
            }
        }
        
        public static string SelectBike {
            get {
                return ResourceManager.GetString("SelectBike", resourceCulture);
            }
        }
        
        public static string SelectBootMode {
            get {
                return ResourceManager.GetString("SelectBootMode", resourceCulture);
            }
        }
        
        public static string SendCrankLength {
            get {
                return ResourceManager.GetString("SendCrankLength", resourceCulture);
            }
        }
        
        public static string SendFailed {
            get {
                return ResourceManager.GetString("SendFailed", resourceCulture);
            }
        }
        
        public static string Sending {
            get {
                return ResourceManager.GetString("Sending", resourceCulture);
            }
        }
        
        public static string SendMessage {
            get {
                return ResourceManager.GetString("SendMessage", resourceCulture);
            }
        }
        
        public static string SensorBatteryLowPMSLDialog {
            get {
                return ResourceManager.GetString("SensorBatteryLowPMSLDialog", resourceCulture);
            }
        }
        
        public static string SensorBatteryLowPMSLToast {
            get {
                return ResourceManager.GetString("SensorBatteryLowPMSLToast", resourceCulture);
            }
        }
        
        public static string SensorBatteryLowPMSRDialog {
            get {
                return ResourceManager.GetString("SensorBatteryLowPMSRDialog", resourceCulture);
            }
        }
        
        public static string SensorBatteryLowPMSRToast {
            get {
                return ResourceManager.GetString("SensorBatteryLowPMSRToast", resourceCulture);
            }
        }
        
        public static string SensorBatteryLowPowerDialog {
            get {
                return ResourceManager.GetString("SensorBatteryLowPowerDialog", resourceCulture);
            }
        }
        
        public static string SensorBatteryLowPowerToast {
            get {
                return ResourceManager.GetString("SensorBatteryLowPowerToast", resourceCulture);
            }
        }
        
        public static string SensorName {
            get {
                return ResourceManager.GetString("SensorName", resourceCulture);
            }
        }
        
        public static string SensorNotFound {
            get {
                return ResourceManager.GetString("SensorNotFound", resourceCulture);
            }
        }
        
        public static string Sensors {
            get {
                return ResourceManager.GetString("Sensors", resourceCulture);
            }
        }
        
        public static string SensorSoursePriority {
            get {
                return ResourceManager.GetString("SensorSoursePriority", resourceCulture);
            }
        }
        
        public static string SensorType {
            get {
                return ResourceManager.GetString("SensorType", resourceCulture);
            }
        }
        
        public static string Sent {
            get {
                return ResourceManager.GetString("Sent", resourceCulture);
            }
        }
        
        public static string SerialNumber {
            get {
                return ResourceManager.GetString("SerialNumber", resourceCulture);
            }
        }
        
        public static string ServerError {
            get {
                return ResourceManager.GetString("ServerError", resourceCulture);
            }
        }
        
        public static string ServerMaintenanceMsg {
            get {
                return ResourceManager.GetString("ServerMaintenanceMsg", resourceCulture);
            }
        }
        
        public static string ServerMaintenanceShortMsg {
            get {
                return ResourceManager.GetString("ServerMaintenanceShortMsg", resourceCulture);
            }
        }
        
        public static string ServiceCode {
            get {
                return ResourceManager.GetString("ServiceCode", resourceCulture);
            }
        }
        
        public static string SettingIDorPWAgain {
            get {
                return ResourceManager.GetString("SettingIDorPWAgain", resourceCulture);
            }
        }
        
        public static string SettingManager {
            get {
                return ResourceManager.GetString("SettingManager", resourceCulture);
            }
        }
        
        public static string SettingPopup {
            get {
                return ResourceManager.GetString("SettingPopup", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string SettingValue {
            get {
                return ResourceManager.GetString("SettingValue", resourceCulture);
            }
        }
        
        public static string SetUserPoint {
            get {
                return ResourceManager.GetString("SetUserPoint", resourceCulture);
            }
        }
        
        public static string Sex {
            get {
                return ResourceManager.GetString("Sex", resourceCulture);
            }
        }
        
        public static string SGX_CA600 {
            get {
                return ResourceManager.GetString("SGX_CA600", resourceCulture);
            }
        }
        
        public static string SGY_PM930 {
            get {
                return ResourceManager.GetString("SGY_PM930", resourceCulture);
            }
        }
        
        public static string SGY_PM930L {
            get {
                return ResourceManager.GetString("SGY_PM930L", resourceCulture);
            }
        }
        
        public static string SGY_PM930R {
            get {
                return ResourceManager.GetString("SGY_PM930R", resourceCulture);
            }
        }
        
        public static string SGY_PW530L {
            get {
                return ResourceManager.GetString("SGY_PW530L", resourceCulture);
            }
        }
        
        public static string ShareSystemNotifications {
            get {
                return ResourceManager.GetString("ShareSystemNotifications", resourceCulture);
            }
        }
        
        public static string Shifter {
            get {
                return ResourceManager.GetString("Shifter", resourceCulture);
            }
        }
        
        public static string ShifterBatteryCritical {
            get {
                return ResourceManager.GetString("ShifterBatteryCritical", resourceCulture);
            }
        }
        
        public static string ShifterBatteryLow {
            get {
                return ResourceManager.GetString("ShifterBatteryLow", resourceCulture);
            }
        }
        
        public static string Shifting {
            get {
                return ResourceManager.GetString("Shifting", resourceCulture);
            }
        }
        
        public static string Shinpakusu {
            get {
                return ResourceManager.GetString("Shinpakusu", resourceCulture);
            }
        }
        
        public static string Shutdown {
            get {
                return ResourceManager.GetString("Shutdown", resourceCulture);
            }
        }
        
        public static string ShutdownInLogup {
            get {
                return ResourceManager.GetString("ShutdownInLogup", resourceCulture);
            }
        }
        
        public static string ShutdownInLogupSelf {
            get {
                return ResourceManager.GetString("ShutdownInLogupSelf", resourceCulture);
            }
        }
        
        public static string ShutdownMessage {
            get {
                return ResourceManager.GetString("ShutdownMessage", resourceCulture);
            }
        }
        
        public static string SignalLight {
            get {
                return ResourceManager.GetString("SignalLight", resourceCulture);
            }
        }
        
        public static string Simple {
            get {
                return ResourceManager.GetString("Simple", resourceCulture);
            }
        }
        
        public static string SimulationDist {
            get {
                return ResourceManager.GetString("SimulationDist", resourceCulture);
            }
        }
        
        public static string SimulationPlayer {
            get {
                return ResourceManager.GetString("SimulationPlayer", resourceCulture);
            }
        }
        
        public static string SimulationStart {
            get {
                return ResourceManager.GetString("SimulationStart", resourceCulture);
            }
        }
        
        public static string SimulationStop {
            get {
                return ResourceManager.GetString("SimulationStop", resourceCulture);
            }
        }
        
        public static string SingleAntPower {
            get {
                return ResourceManager.GetString("SingleAntPower", resourceCulture);
            }
        }
        
        public static string SingleClickLeft {
            get {
                return ResourceManager.GetString("SingleClickLeft", resourceCulture);
            }
        }
        
        public static string SingleClickRight {
            get {
                return ResourceManager.GetString("SingleClickRight", resourceCulture);
            }
        }
        
        public static string SkinA {
            get {
                return ResourceManager.GetString("SkinA", resourceCulture);
            }
        }
        
        public static string SkinB {
            get {
                return ResourceManager.GetString("SkinB", resourceCulture);
            }
        }
        
        public static string SkinSelect {
            get {
                return ResourceManager.GetString("SkinSelect", resourceCulture);
            }
        }
        
        public static string Slope {
            get {
                return ResourceManager.GetString("Slope", resourceCulture);
            }
        }
        
        public static string SmartphoneConnect {
            get {
                return ResourceManager.GetString("SmartphoneConnect", resourceCulture);
            }
        }
        
        public static string SmartphoneCooperation {
            get {
                return ResourceManager.GetString("SmartphoneCooperation", resourceCulture);
            }
        }
        
        public static string SmartphoneNotification {
            get {
                return ResourceManager.GetString("SmartphoneNotification", resourceCulture);
            }
        }
        
        public static string SmartphoneSettings {
            get {
                return ResourceManager.GetString("SmartphoneSettings", resourceCulture);
            }
        }
        
        public static string SmartphoneSettingsCannotChanged {
            get {
                return ResourceManager.GetString("SmartphoneSettingsCannotChanged", resourceCulture);
            }
        }
        
        public static string SmartTrainer {
            get {
                return ResourceManager.GetString("SmartTrainer", resourceCulture);
            }
        }
        
        public static string Sokudo {
            get {
                return ResourceManager.GetString("Sokudo", resourceCulture);
            }
        }
        
        public static string SorryThisPanelCannotBeCalibrated {
            get {
                return ResourceManager.GetString("SorryThisPanelCannotBeCalibrated", resourceCulture);
            }
        }
        
        public static string Sound {
            get {
                return ResourceManager.GetString("Sound", resourceCulture);
            }
        }
        
        public static string South {
            get {
                return ResourceManager.GetString("South", resourceCulture);
            }
        }
        
        public static string Southeast {
            get {
                return ResourceManager.GetString("Southeast", resourceCulture);
            }
        }
        
        public static string Southwest {
            get {
                return ResourceManager.GetString("Southwest", resourceCulture);
            }
        }
        
        public static string Spanish {
            get {
                return ResourceManager.GetString("Spanish", resourceCulture);
            }
        }
        
        public static string SpecifiedSearch {
            get {
                return ResourceManager.GetString("SpecifiedSearch", resourceCulture);
            }
        }
        
        public static string Speed {
            get {
                return ResourceManager.GetString("Speed", resourceCulture);
            }
        }
        
        public static string Speed_Label {
            get {
                return ResourceManager.GetString("Speed_Label", resourceCulture);
            }
        }
        
        public static string SpeedAndCadence {
            get {
                return ResourceManager.GetString("SpeedAndCadence", resourceCulture);
            }
        }
        
        public static string SpeedCadence {
            get {
                return ResourceManager.GetString("SpeedCadence", resourceCulture);
            }
        }
        
        public static string SpeedLapAvg {
            get {
                return ResourceManager.GetString("SpeedLapAvg", resourceCulture);
            }
        }
        
        public static string SpeedLapMax {
            get {
                return ResourceManager.GetString("SpeedLapMax", resourceCulture);
            }
        }
        
        public static string SpeedLastLapAvg {
            get {
                return ResourceManager.GetString("SpeedLastLapAvg", resourceCulture);
            }
        }
        
        public static string SpeedLastLapMax {
            get {
                return ResourceManager.GetString("SpeedLastLapMax", resourceCulture);
            }
        }
        
        public static string SpeedNSecAvg {
            get {
                return ResourceManager.GetString("SpeedNSecAvg", resourceCulture);
            }
        }
        
        public static string SpeedorSCsensor {
            get {
                return ResourceManager.GetString("SpeedorSCsensor", resourceCulture);
            }
        }
        
        public static string SpeedPriority {
            get {
                return ResourceManager.GetString("SpeedPriority", resourceCulture);
            }
        }
        
        public static string SpeedWOAvg {
            get {
                return ResourceManager.GetString("SpeedWOAvg", resourceCulture);
            }
        }
        
        public static string SpeedWOMax {
            get {
                return ResourceManager.GetString("SpeedWOMax", resourceCulture);
            }
        }
        
        public static string SprintDetected {
            get {
                return ResourceManager.GetString("SprintDetected", resourceCulture);
            }
        }
        
        public static string SprintMode {
            get {
                return ResourceManager.GetString("SprintMode", resourceCulture);
            }
        }
        
        public static string SprintModeCaution {
            get {
                return ResourceManager.GetString("SprintModeCaution", resourceCulture);
            }
        }
        
        public static string SprintNotSupported {
            get {
                return ResourceManager.GetString("SprintNotSupported", resourceCulture);
            }
        }
        
        public static string SprintNotSupported900 {
            get {
                return ResourceManager.GetString("SprintNotSupported900", resourceCulture);
            }
        }
        
        public static string Sprocket {
            get {
                return ResourceManager.GetString("Sprocket", resourceCulture);
            }
        }
        
        public static string SprocketsModel {
            get {
                return ResourceManager.GetString("SprocketsModel", resourceCulture);
            }
        }
        
        public static string SprocketsType {
            get {
                return ResourceManager.GetString("SprocketsType", resourceCulture);
            }
        }
        
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        public static string StartCalibration {
            get {
                return ResourceManager.GetString("StartCalibration", resourceCulture);
            }
        }
        
        public static string StartCharging {
            get {
                return ResourceManager.GetString("StartCharging", resourceCulture);
            }
        }
        
        public static string StartControlAppSetting {
            get {
                return ResourceManager.GetString("StartControlAppSetting", resourceCulture);
            }
        }
        
        public static string Starting {
            get {
                return ResourceManager.GetString("Starting", resourceCulture);
            }
        }
        
        public static string StartLoggingIsProhibited {
            get {
                return ResourceManager.GetString("StartLoggingIsProhibited", resourceCulture);
            }
        }
        
        public static string StartPoint {
            get {
                return ResourceManager.GetString("StartPoint", resourceCulture);
            }
        }
        
        public static string StartSimulationPop {
            get {
                return ResourceManager.GetString("StartSimulationPop", resourceCulture);
            }
        }
        
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        public static string StatusConnected {
            get {
                return ResourceManager.GetString("StatusConnected", resourceCulture);
            }
        }
        
        public static string StatusHasUpdate {
            get {
                return ResourceManager.GetString("StatusHasUpdate", resourceCulture);
            }
        }
        
        public static string StatusLatest {
            get {
                return ResourceManager.GetString("StatusLatest", resourceCulture);
            }
        }
        
        public static string StemLength {
            get {
                return ResourceManager.GetString("StemLength", resourceCulture);
            }
        }
        
        public static string StopChallengingConfirmation {
            get {
                return ResourceManager.GetString("StopChallengingConfirmation", resourceCulture);
            }
        }
        
        public static string StorageOffline {
            get {
                return ResourceManager.GetString("StorageOffline", resourceCulture);
            }
        }
        
        public static string StorageSpaceIsGettingLow {
            get {
                return ResourceManager.GetString("StorageSpaceIsGettingLow", resourceCulture);
            }
        }
        
        public static string StorageUnavailable {
            get {
                return ResourceManager.GetString("StorageUnavailable", resourceCulture);
            }
        }
        
        public static string StorageUnformatted {
            get {
                return ResourceManager.GetString("StorageUnformatted", resourceCulture);
            }
        }
        
        public static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }
        
        public static string SuccessfullyFirmwareDownload {
            get {
                return ResourceManager.GetString("SuccessfullyFirmwareDownload", resourceCulture);
            }
        }
        
        public static string Summary {
            get {
                return ResourceManager.GetString("Summary", resourceCulture);
            }
        }
        
        public static string SyncComp {
            get {
                return ResourceManager.GetString("SyncComp", resourceCulture);
            }
        }
        
        public static string SyncNow {
            get {
                return ResourceManager.GetString("SyncNow", resourceCulture);
            }
        }
        
        public static string SyncParam {
            get {
                return ResourceManager.GetString("SyncParam", resourceCulture);
            }
        }
        
        public static string System {
            get {
                return ResourceManager.GetString("System", resourceCulture);
            }
        }
        
        public static string SystemDataWillBeInitialized {
            get {
                return ResourceManager.GetString("SystemDataWillBeInitialized", resourceCulture);
            }
        }
        
        public static string SystemDataWillBeRestored {
            get {
                return ResourceManager.GetString("SystemDataWillBeRestored", resourceCulture);
            }
        }
        
        public static string SystemDataWillBeSaved {
            get {
                return ResourceManager.GetString("SystemDataWillBeSaved", resourceCulture);
            }
        }
        
        public static string SystemDerailleur {
            get {
                return ResourceManager.GetString("SystemDerailleur", resourceCulture);
            }
        }
        
        public static string SystemIsBusy {
            get {
                return ResourceManager.GetString("SystemIsBusy", resourceCulture);
            }
        }
        
        public static string SystemNotifications {
            get {
                return ResourceManager.GetString("SystemNotifications", resourceCulture);
            }
        }
        
        public static string SystemWillShutdownAfterUpdating {
            get {
                return ResourceManager.GetString("SystemWillShutdownAfterUpdating", resourceCulture);
            }
        }
        
        public static string TabTitleDevice {
            get {
                return ResourceManager.GetString("TabTitleDevice", resourceCulture);
            }
        }
        
        public static string TabTitleLive {
            get {
                return ResourceManager.GetString("TabTitleLive", resourceCulture);
            }
        }
        
        public static string TabTitleOther {
            get {
                return ResourceManager.GetString("TabTitleOther", resourceCulture);
            }
        }
        
        public static string Taillight {
            get {
                return ResourceManager.GetString("Taillight", resourceCulture);
            }
        }
        
        public static string Tan {
            get {
                return ResourceManager.GetString("Tan", resourceCulture);
            }
        }
        
        public static string Tangential {
            get {
                return ResourceManager.GetString("Tangential", resourceCulture);
            }
        }
        
        public static string TangentialDirectionForce {
            get {
                return ResourceManager.GetString("TangentialDirectionForce", resourceCulture);
            }
        }
        
        public static string Target {
            get {
                return ResourceManager.GetString("Target", resourceCulture);
            }
        }
        
        public static string TargetAdvanceDelayTime {
            get {
                return ResourceManager.GetString("TargetAdvanceDelayTime", resourceCulture);
            }
        }
        
        public static string TargetCadenceAlert {
            get {
                return ResourceManager.GetString("TargetCadenceAlert", resourceCulture);
            }
        }
        
        public static string TargetFTP {
            get {
                return ResourceManager.GetString("TargetFTP", resourceCulture);
            }
        }
        
        public static string TargetHRAlert {
            get {
                return ResourceManager.GetString("TargetHRAlert", resourceCulture);
            }
        }
        
        public static string TargetPowerAlert {
            get {
                return ResourceManager.GetString("TargetPowerAlert", resourceCulture);
            }
        }
        
        public static string TargetTime {
            get {
                return ResourceManager.GetString("TargetTime", resourceCulture);
            }
        }
        
        public static string Teeth {
            get {
                return ResourceManager.GetString("Teeth", resourceCulture);
            }
        }
        
        public static string TempCalFixed {
            get {
                return ResourceManager.GetString("TempCalFixed", resourceCulture);
            }
        }
        
        public static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        public static string Temperature_Label {
            get {
                return ResourceManager.GetString("Temperature_Label", resourceCulture);
            }
        }
        
        public static string TemperatureWOAvg {
            get {
                return ResourceManager.GetString("TemperatureWOAvg", resourceCulture);
            }
        }
        
        public static string TemperatureWOMax {
            get {
                return ResourceManager.GetString("TemperatureWOMax", resourceCulture);
            }
        }
        
        public static string TemperatureWOMin {
            get {
                return ResourceManager.GetString("TemperatureWOMin", resourceCulture);
            }
        }
        
        public static string TermsAndConditionsLabel {
            get {
                return ResourceManager.GetString("TermsAndConditionsLabel", resourceCulture);
            }
        }
        
        public static string TermsAndConditionsTitle {
            get {
                return ResourceManager.GetString("TermsAndConditionsTitle", resourceCulture);
            }
        }
        
        public static string TermsOfService {
            get {
                return ResourceManager.GetString("TermsOfService", resourceCulture);
            }
        }
        
        public static string test {
            get {
                return ResourceManager.GetString("test", resourceCulture);
            }
        }
        
        public static string TheLicensesForTheOpenSource {
            get {
                return ResourceManager.GetString("TheLicensesForTheOpenSource", resourceCulture);
            }
        }
        
        public static string Theme {
            get {
                return ResourceManager.GetString("Theme", resourceCulture);
            }
        }
        
        public static string TheSensorWillNotBeAbleToBackToTheCurrentVersion {
            get {
                return ResourceManager.GetString("TheSensorWillNotBeAbleToBackToTheCurrentVersion", resourceCulture);
            }
        }
        
        public static string ThisFunctionWorks {
            get {
                return ResourceManager.GetString("ThisFunctionWorks", resourceCulture);
            }
        }
        
        public static string Threshold {
            get {
                return ResourceManager.GetString("Threshold", resourceCulture);
            }
        }
        
        public static string ThresholdValue {
            get {
                return ResourceManager.GetString("ThresholdValue", resourceCulture);
            }
        }
        
        public static string TimeAMHM {
            get {
                return ResourceManager.GetString("TimeAMHM", resourceCulture);
            }
        }
        
        public static string TimeAMHMS {
            get {
                return ResourceManager.GetString("TimeAMHMS", resourceCulture);
            }
        }
        
        public static string TimeDestination {
            get {
                return ResourceManager.GetString("TimeDestination", resourceCulture);
            }
        }
        
        public static string TimeJikan {
            get {
                return ResourceManager.GetString("TimeJikan", resourceCulture);
            }
        }
        
        public static string TimeJikoku {
            get {
                return ResourceManager.GetString("TimeJikoku", resourceCulture);
            }
        }
        
        public static string TimeLagAlert {
            get {
                return ResourceManager.GetString("TimeLagAlert", resourceCulture);
            }
        }
        
        public static string TimeLap {
            get {
                return ResourceManager.GetString("TimeLap", resourceCulture);
            }
        }
        
        public static string Timeout {
            get {
                return ResourceManager.GetString("Timeout", resourceCulture);
            }
        }
        
        public static string TimeoutError {
            get {
                return ResourceManager.GetString("TimeoutError", resourceCulture);
            }
        }
        
        public static string TimePMHM {
            get {
                return ResourceManager.GetString("TimePMHM", resourceCulture);
            }
        }
        
        public static string TimePMHMS {
            get {
                return ResourceManager.GetString("TimePMHMS", resourceCulture);
            }
        }
        
        public static string Timer {
            get {
                return ResourceManager.GetString("Timer", resourceCulture);
            }
        }
        
        public static string TimerStarted {
            get {
                return ResourceManager.GetString("TimerStarted", resourceCulture);
            }
        }
        
        public static string TimerStopped {
            get {
                return ResourceManager.GetString("TimerStopped", resourceCulture);
            }
        }
        
        public static string Times {
            get {
                return ResourceManager.GetString("Times", resourceCulture);
            }
        }
        
        public static string TimeSeriesGraph {
            get {
                return ResourceManager.GetString("TimeSeriesGraph", resourceCulture);
            }
        }
        
        public static string TimeWO {
            get {
                return ResourceManager.GetString("TimeWO", resourceCulture);
            }
        }
        
        public static string TimeZone {
            get {
                return ResourceManager.GetString("TimeZone", resourceCulture);
            }
        }
        
        public static string TimezoneTranslationFilePath {
            get {
                return ResourceManager.GetString("TimezoneTranslationFilePath", resourceCulture);
            }
        }
        
        public static string TitleAdd {
            get {
                return ResourceManager.GetString("TitleAdd", resourceCulture);
            }
        }
        
        public static string TitleInitializePageSet {
            get {
                return ResourceManager.GetString("TitleInitializePageSet", resourceCulture);
            }
        }
        
        public static string TitlePairing {
            get {
                return ResourceManager.GetString("TitlePairing", resourceCulture);
            }
        }
        
        public static string TlsError {
            get {
                return ResourceManager.GetString("TlsError", resourceCulture);
            }
        }
        
        public static string ToastAddCoachQuestion {
            get {
                return ResourceManager.GetString("ToastAddCoachQuestion", resourceCulture);
            }
        }
        
        public static string ToastAddedCoach {
            get {
                return ResourceManager.GetString("ToastAddedCoach", resourceCulture);
            }
        }
        
        public static string ToastAddedPartner {
            get {
                return ResourceManager.GetString("ToastAddedPartner", resourceCulture);
            }
        }
        
        public static string ToastAddPartnerQuestion {
            get {
                return ResourceManager.GetString("ToastAddPartnerQuestion", resourceCulture);
            }
        }
        
        public static string ToastApproach {
            get {
                return ResourceManager.GetString("ToastApproach", resourceCulture);
            }
        }
        
        public static string ToastAutoGpsCalibrationRun {
            get {
                return ResourceManager.GetString("ToastAutoGpsCalibrationRun", resourceCulture);
            }
        }
        
        public static string ToastCancelAddCoachMessage {
            get {
                return ResourceManager.GetString("ToastCancelAddCoachMessage", resourceCulture);
            }
        }
        
        public static string ToastCancelAddPartnerMessage {
            get {
                return ResourceManager.GetString("ToastCancelAddPartnerMessage", resourceCulture);
            }
        }
        
        public static string ToastCourseOut {
            get {
                return ResourceManager.GetString("ToastCourseOut", resourceCulture);
            }
        }
        
        public static string ToastDeletePartner {
            get {
                return ResourceManager.GetString("ToastDeletePartner", resourceCulture);
            }
        }
        
        public static string ToastDi2ShiftEndAlert {
            get {
                return ResourceManager.GetString("ToastDi2ShiftEndAlert", resourceCulture);
            }
        }
        
        public static string ToastDi2SynchroShiftAlert {
            get {
                return ResourceManager.GetString("ToastDi2SynchroShiftAlert", resourceCulture);
            }
        }
        
        public static string ToastFailedAddPartnerMessage {
            get {
                return ResourceManager.GetString("ToastFailedAddPartnerMessage", resourceCulture);
            }
        }
        
        public static string ToastFailedCaptureSave {
            get {
                return ResourceManager.GetString("ToastFailedCaptureSave", resourceCulture);
            }
        }
    }
}

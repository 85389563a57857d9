namespace DeviceApp.Resource {
    public partial class AppResources {

        public static string G011LogoutMessage {
            get {
                return ResourceManager.GetString("G011LogoutMessage", resourceCulture);
            }
        }
        
        public static string G011ReLoginMessage {
            get {
                return ResourceManager.GetString("G011ReLoginMessage", resourceCulture);
            }
        }
        
        public static string G012Supplement {
            get {
                return ResourceManager.GetString("G012Supplement", resourceCulture);
            }
        }
        
        public static string G012Title {
            get {
                return ResourceManager.GetString("G012Title", resourceCulture);
            }
        }
        
        public static string G013Popup {
            get {
                return ResourceManager.GetString("G013Popup", resourceCulture);
            }
        }
        
        public static string G013Supplement {
            get {
                return ResourceManager.GetString("G013Supplement", resourceCulture);
            }
        }
        
        public static string G014Popup {
            get {
                return ResourceManager.GetString("G014Popup", resourceCulture);
            }
        }
        
        public static string G014Supplement {
            get {
                return ResourceManager.GetString("G014Supplement", resourceCulture);
            }
        }
        
        public static string GalUnit {
            get {
                return ResourceManager.GetString("GalUnit", resourceCulture);
            }
        }
        
        public static string Garmany {
            get {
                return ResourceManager.GetString("Garmany", resourceCulture);
            }
        }
        
        public static string Gear {
            get {
                return ResourceManager.GetString("Gear", resourceCulture);
            }
        }
        
        public static string GearChart {
            get {
                return ResourceManager.GetString("GearChart", resourceCulture);
            }
        }
        
        public static string GearFrontSingle {
            get {
                return ResourceManager.GetString("GearFrontSingle", resourceCulture);
            }
        }
        
        public static string GearPosition {
            get {
                return ResourceManager.GetString("GearPosition", resourceCulture);
            }
        }
        
        public static string Gears {
            get {
                return ResourceManager.GetString("Gears", resourceCulture);
            }
        }
        
        public static string GearSelect {
            get {
                return ResourceManager.GetString("GearSelect", resourceCulture);
            }
        }
        
        public static string GetAccessTokenProcessing {
            get {
                return ResourceManager.GetString("GetAccessTokenProcessing", resourceCulture);
            }
        }
        
        public static string GetFirmwareListFailure {
            get {
                return ResourceManager.GetString("GetFirmwareListFailure", resourceCulture);
            }
        }
        
        public static string GetGPSInfoMessage {
            get {
                return ResourceManager.GetString("GetGPSInfoMessage", resourceCulture);
            }
        }
        
        public static string GetWindInfoWithMobileNetworkMessage {
            get {
                return ResourceManager.GetString("GetWindInfoWithMobileNetworkMessage", resourceCulture);
            }
        }
        
        public static string GPA {
            get {
                return ResourceManager.GetString("GPA", resourceCulture);
            }
        }
        
        public static string GPAL {
            get {
                return ResourceManager.GetString("GPAL", resourceCulture);
            }
        }
        
        public static string GPAR {
            get {
                return ResourceManager.GetString("GPAR", resourceCulture);
            }
        }
        
        public static string GPR {
            get {
                return ResourceManager.GetString("GPR", resourceCulture);
            }
        }
        
        public static string GPRL {
            get {
                return ResourceManager.GetString("GPRL", resourceCulture);
            }
        }
        
        public static string GPRR {
            get {
                return ResourceManager.GetString("GPRR", resourceCulture);
            }
        }
        
        public static string GPS {
            get {
                return ResourceManager.GetString("GPS", resourceCulture);
            }
        }
        
        public static string GPSEnable {
            get {
                return ResourceManager.GetString("GPSEnable", resourceCulture);
            }
        }
        
        public static string GPSEnableDisable {
            get {
                return ResourceManager.GetString("GPSEnableDisable", resourceCulture);
            }
        }
        
        public static string GPSInformation {
            get {
                return ResourceManager.GetString("GPSInformation", resourceCulture);
            }
        }
        
        public static string GPSPowerSave {
            get {
                return ResourceManager.GetString("GPSPowerSave", resourceCulture);
            }
        }
        
        public static string GPSSensitivity {
            get {
                return ResourceManager.GetString("GPSSensitivity", resourceCulture);
            }
        }
        
        public static string GpsSnr {
            get {
                return ResourceManager.GetString("GpsSnr", resourceCulture);
            }
        }
        
        public static string GPSSpeed {
            get {
                return ResourceManager.GetString("GPSSpeed", resourceCulture);
            }
        }
        
        public static string GPSStatus {
            get {
                return ResourceManager.GetString("GPSStatus", resourceCulture);
            }
        }
        
        public static string GPSSync {
            get {
                return ResourceManager.GetString("GPSSync", resourceCulture);
            }
        }
        
        public static string Grade {
            get {
                return ResourceManager.GetString("Grade", resourceCulture);
            }
        }
        
        public static string Graph {
            get {
                return ResourceManager.GetString("Graph", resourceCulture);
            }
        }
        
        public static string Green {
            get {
                return ResourceManager.GetString("Green", resourceCulture);
            }
        }
        
        public static string GTE {
            get {
                return ResourceManager.GetString("GTE", resourceCulture);
            }
        }
        
        public static string HandlebarPosition {
            get {
                return ResourceManager.GetString("HandlebarPosition", resourceCulture);
            }
        }
        
        public static string HazardLight {
            get {
                return ResourceManager.GetString("HazardLight", resourceCulture);
            }
        }
        
        public static string HeadingUp {
            get {
                return ResourceManager.GetString("HeadingUp", resourceCulture);
            }
        }
        
        public static string Headlight {
            get {
                return ResourceManager.GetString("Headlight", resourceCulture);
            }
        }
        
        public static string HeadUnit {
            get {
                return ResourceManager.GetString("HeadUnit", resourceCulture);
            }
        }
        
        public static string HeartRate {
            get {
                return ResourceManager.GetString("HeartRate", resourceCulture);
            }
        }
        
        public static string HeartRate_Label {
            get {
                return ResourceManager.GetString("HeartRate_Label", resourceCulture);
            }
        }
        
        public static string HeartRateLapAvg {
            get {
                return ResourceManager.GetString("HeartRateLapAvg", resourceCulture);
            }
        }
        
        public static string HeartRateLapMax {
            get {
                return ResourceManager.GetString("HeartRateLapMax", resourceCulture);
            }
        }
        
        public static string HeartrateLastLapAvg {
            get {
                return ResourceManager.GetString("HeartrateLastLapAvg", resourceCulture);
            }
        }
        
        public static string HeartrateLastLapMax {
            get {
                return ResourceManager.GetString("HeartrateLastLapMax", resourceCulture);
            }
        }
        
        public static string HeartRateMax {
            get {
                return ResourceManager.GetString("HeartRateMax", resourceCulture);
            }
        }
        
        public static string HeartRateMin {
            get {
                return ResourceManager.GetString("HeartRateMin", resourceCulture);
            }
        }
        
        public static string HeartRateNSecAvg {
            get {
                return ResourceManager.GetString("HeartRateNSecAvg", resourceCulture);
            }
        }
        
        public static string HeartRateWOAvg {
            get {
                return ResourceManager.GetString("HeartRateWOAvg", resourceCulture);
            }
        }
        
        public static string HeartRateWOMax {
            get {
                return ResourceManager.GetString("HeartRateWOMax", resourceCulture);
            }
        }
        
        public static string HeartRateZone {
            get {
                return ResourceManager.GetString("HeartRateZone", resourceCulture);
            }
        }
        
        public static string HectopascalUnit {
            get {
                return ResourceManager.GetString("HectopascalUnit", resourceCulture);
            }
        }
        
        public static string Height {
            get {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }
        
        public static string Hidden {
            get {
                return ResourceManager.GetString("Hidden", resourceCulture);
            }
        }
        
        public static string HideRestLap {
            get {
                return ResourceManager.GetString("HideRestLap", resourceCulture);
            }
        }
        
        public static string Histogram {
            get {
                return ResourceManager.GetString("Histogram", resourceCulture);
            }
        }
        
        public static string History {
            get {
                return ResourceManager.GetString("History", resourceCulture);
            }
        }
        
        public static string HistoryCadenceAvg {
            get {
                return ResourceManager.GetString("HistoryCadenceAvg", resourceCulture);
            }
        }
        
        public static string HistoryCadenceMax {
            get {
                return ResourceManager.GetString("HistoryCadenceMax", resourceCulture);
            }
        }
        
        public static string HistoryHeartRateAvg {
            get {
                return ResourceManager.GetString("HistoryHeartRateAvg", resourceCulture);
            }
        }
        
        public static string HistoryHeartRateMax {
            get {
                return ResourceManager.GetString("HistoryHeartRateMax", resourceCulture);
            }
        }
        
        public static string HistoryIF {
            get {
                return ResourceManager.GetString("HistoryIF", resourceCulture);
            }
        }
        
        public static string HistoryLevel {
            get {
                return ResourceManager.GetString("HistoryLevel", resourceCulture);
            }
        }
        
        public static string HistoryLRBalance {
            get {
                return ResourceManager.GetString("HistoryLRBalance", resourceCulture);
            }
        }
        
        public static string HistoryLREfficiency {
            get {
                return ResourceManager.GetString("HistoryLREfficiency", resourceCulture);
            }
        }
        
        public static string HistoryLRMMP1min {
            get {
                return ResourceManager.GetString("HistoryLRMMP1min", resourceCulture);
            }
        }
        
        public static string HistoryLRMMP20min {
            get {
                return ResourceManager.GetString("HistoryLRMMP20min", resourceCulture);
            }
        }
        
        public static string HistoryLRMMP5min {
            get {
                return ResourceManager.GetString("HistoryLRMMP5min", resourceCulture);
            }
        }
        
        public static string HistoryLRMMP5sec {
            get {
                return ResourceManager.GetString("HistoryLRMMP5sec", resourceCulture);
            }
        }
        
        public static string HistoryMMP1min {
            get {
                return ResourceManager.GetString("HistoryMMP1min", resourceCulture);
            }
        }
        
        public static string HistoryMMP20min {
            get {
                return ResourceManager.GetString("HistoryMMP20min", resourceCulture);
            }
        }
        
        public static string HistoryMMP5min {
            get {
                return ResourceManager.GetString("HistoryMMP5min", resourceCulture);
            }
        }
        
        public static string HistoryMMP5sec {
            get {
                return ResourceManager.GetString("HistoryMMP5sec", resourceCulture);
            }
        }
        
        public static string HistoryNP {
            get {
                return ResourceManager.GetString("HistoryNP", resourceCulture);
            }
        }
        
        public static string HistoryPowerAvg {
            get {
                return ResourceManager.GetString("HistoryPowerAvg", resourceCulture);
            }
        }
        
        public static string HistoryPowerBalance {
            get {
                return ResourceManager.GetString("HistoryPowerBalance", resourceCulture);
            }
        }
        
        public static string HistoryPowerMax {
            get {
                return ResourceManager.GetString("HistoryPowerMax", resourceCulture);
            }
        }
        
        public static string HistorySpeedAvg {
            get {
                return ResourceManager.GetString("HistorySpeedAvg", resourceCulture);
            }
        }
        
        public static string HistorySpeedMax {
            get {
                return ResourceManager.GetString("HistorySpeedMax", resourceCulture);
            }
        }
        
        public static string HistoryTSS {
            get {
                return ResourceManager.GetString("HistoryTSS", resourceCulture);
            }
        }
        
        public static string HistoryViewer {
            get {
                return ResourceManager.GetString("HistoryViewer", resourceCulture);
            }
        }
        
        public static string HistoryWork {
            get {
                return ResourceManager.GetString("HistoryWork", resourceCulture);
            }
        }
        
        public static string HistoryWorkLR {
            get {
                return ResourceManager.GetString("HistoryWorkLR", resourceCulture);
            }
        }
        
        public static string Hour {
            get {
                return ResourceManager.GetString("Hour", resourceCulture);
            }
        }
        
        public static string HourMinSecond {
            get {
                return ResourceManager.GetString("HourMinSecond", resourceCulture);
            }
        }
        
        public static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        public static string HourUnit {
            get {
                return ResourceManager.GetString("HourUnit", resourceCulture);
            }
        }
        
        public static string HRAlert {
            get {
                return ResourceManager.GetString("HRAlert", resourceCulture);
            }
        }
        
        public static string HRHigh {
            get {
                return ResourceManager.GetString("HRHigh", resourceCulture);
            }
        }
        
        public static string HRLow {
            get {
                return ResourceManager.GetString("HRLow", resourceCulture);
            }
        }
        
        public static string HRSensor {
            get {
                return ResourceManager.GetString("HRSensor", resourceCulture);
            }
        }
        
        public static string IDorPWisInvalid {
            get {
                return ResourceManager.GetString("IDorPWisInvalid", resourceCulture);
            }
        }
        
        public static string IF {
            get {
                return ResourceManager.GetString("IF", resourceCulture);
            }
        }
        
        public static string InchUnit {
            get {
                return ResourceManager.GetString("InchUnit", resourceCulture);
            }
        }
        
        public static string InitBack {
            get {
                return ResourceManager.GetString("InitBack", resourceCulture);
            }
        }
        
        public static string InitFinish {
            get {
                return ResourceManager.GetString("InitFinish", resourceCulture);
            }
        }
        
        public static string Initialize {
            get {
                return ResourceManager.GetString("Initialize", resourceCulture);
            }
        }
        
        public static string InitializeAndBackUp {
            get {
                return ResourceManager.GetString("InitializeAndBackUp", resourceCulture);
            }
        }
        
        public static string InitialSetup {
            get {
                return ResourceManager.GetString("InitialSetup", resourceCulture);
            }
        }
        
        public static string InitLang {
            get {
                return ResourceManager.GetString("InitLang", resourceCulture);
            }
        }
        
        public static string InitNext {
            get {
                return ResourceManager.GetString("InitNext", resourceCulture);
            }
        }
        
        public static string InitSkip {
            get {
                return ResourceManager.GetString("InitSkip", resourceCulture);
            }
        }
        
        public static string Inner {
            get {
                return ResourceManager.GetString("Inner", resourceCulture);
            }
        }
        
        public static string Intensity {
            get {
                return ResourceManager.GetString("Intensity", resourceCulture);
            }
        }
        
        public static string IntensityAlert {
            get {
                return ResourceManager.GetString("IntensityAlert", resourceCulture);
            }
        }
        
        public static string IntensityAlert70 {
            get {
                return ResourceManager.GetString("IntensityAlert70", resourceCulture);
            }
        }
        
        public static string IntensityAlert80 {
            get {
                return ResourceManager.GetString("IntensityAlert80", resourceCulture);
            }
        }
        
        public static string IntensityAlert90 {
            get {
                return ResourceManager.GetString("IntensityAlert90", resourceCulture);
            }
        }
        
        public static string IntensityAlertTitle {
            get {
                return ResourceManager.GetString("IntensityAlertTitle", resourceCulture);
            }
        }
        
        public static string Interval {
            get {
                return ResourceManager.GetString("Interval", resourceCulture);
            }
        }
        
        public static string IntervalCount {
            get {
                return ResourceManager.GetString("IntervalCount", resourceCulture);
            }
        }
        
        public static string IntervalIntensity {
            get {
                return ResourceManager.GetString("IntervalIntensity", resourceCulture);
            }
        }
        
        public static string IntervalSet {
            get {
                return ResourceManager.GetString("IntervalSet", resourceCulture);
            }
        }
        
        public static string IntervalTarget {
            get {
                return ResourceManager.GetString("IntervalTarget", resourceCulture);
            }
        }
        
        public static string IntervalTime {
            get {
                return ResourceManager.GetString("IntervalTime", resourceCulture);
            }
        }
        
        public static string IntervalTimer {
            get {
                return ResourceManager.GetString("IntervalTimer", resourceCulture);
            }
        }
        
        public static string InvalidFile {
            get {
                return ResourceManager.GetString("InvalidFile", resourceCulture);
            }
        }
        
        public static string InvalidLogFile {
            get {
                return ResourceManager.GetString("InvalidLogFile", resourceCulture);
            }
        }
        
        public static string InvalidValue {
            get {
                return ResourceManager.GetString("InvalidValue", resourceCulture);
            }
        }
        
        public static string Italian {
            get {
                return ResourceManager.GetString("Italian", resourceCulture);
            }
        }
        
        public static string Japanese {
            get {
                return ResourceManager.GetString("Japanese", resourceCulture);
            }
        }
        
        public static string KI {
            get {
                return ResourceManager.GetString("KI", resourceCulture);
            }
        }
        
        public static string KIL {
            get {
                return ResourceManager.GetString("KIL", resourceCulture);
            }
        }
        
        public static string KiloCalorieUnit {
            get {
                return ResourceManager.GetString("KiloCalorieUnit", resourceCulture);
            }
        }
        
        public static string KilogramUnit {
            get {
                return ResourceManager.GetString("KilogramUnit", resourceCulture);
            }
        }
        
        public static string KiloJouleUnit {
            get {
                return ResourceManager.GetString("KiloJouleUnit", resourceCulture);
            }
        }
        
        public static string KilometerPerHourUnit {
            get {
                return ResourceManager.GetString("KilometerPerHourUnit", resourceCulture);
            }
        }
        
        public static string KilometerUnit {
            get {
                return ResourceManager.GetString("KilometerUnit", resourceCulture);
            }
        }
        
        public static string KIR {
            get {
                return ResourceManager.GetString("KIR", resourceCulture);
            }
        }
        
        public static string KOM {
            get {
                return ResourceManager.GetString("KOM", resourceCulture);
            }
        }
        
        public static string KOMAdvanceDelayTime {
            get {
                return ResourceManager.GetString("KOMAdvanceDelayTime", resourceCulture);
            }
        }
        
        public static string L {
            get {
                return ResourceManager.GetString("L", resourceCulture);
            }
        }
        
        public static string L001_Bal {
            get {
                return ResourceManager.GetString("L001_Bal", resourceCulture);
            }
        }
        
        public static string L001_Cadence {
            get {
                return ResourceManager.GetString("L001_Cadence", resourceCulture);
            }
        }
        
        public static string L001_L {
            get {
                return ResourceManager.GetString("L001_L", resourceCulture);
            }
        }
        
        public static string L001_percent {
            get {
                return ResourceManager.GetString("L001_percent", resourceCulture);
            }
        }
        
        public static string L001_PowerLR {
            get {
                return ResourceManager.GetString("L001_PowerLR", resourceCulture);
            }
        }
        
        public static string L001_R {
            get {
                return ResourceManager.GetString("L001_R", resourceCulture);
            }
        }
        
        public static string L001_rpm {
            get {
                return ResourceManager.GetString("L001_rpm", resourceCulture);
            }
        }
        
        public static string L001_watt {
            get {
                return ResourceManager.GetString("L001_watt", resourceCulture);
            }
        }
        
        public static string L001Colon {
            get {
                return ResourceManager.GetString("L001Colon", resourceCulture);
            }
        }
        
        public static string L001NoData {
            get {
                return ResourceManager.GetString("L001NoData", resourceCulture);
            }
        }
        
        public static string L001NoData2 {
            get {
                return ResourceManager.GetString("L001NoData2", resourceCulture);
            }
        }
        
        public static string L001ResourcesName {
            get {
                return ResourceManager.GetString("L001ResourcesName", resourceCulture);
            }
        }
        
        public static string L001Title {
            get {
                return ResourceManager.GetString("L001Title", resourceCulture);
            }
        }
        
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        public static string LanguageUrl {
            get {
                return ResourceManager.GetString("LanguageUrl", resourceCulture);
            }
        }
        
        public static string Lap {
            get {
                return ResourceManager.GetString("Lap", resourceCulture);
            }
        }
        
        public static string LapButtonForNextStep {
            get {
                return ResourceManager.GetString("LapButtonForNextStep", resourceCulture);
            }
        }
        
        public static string LapCount {
            get {
                return ResourceManager.GetString("LapCount", resourceCulture);
            }
        }
        
        public static string LapCountMaximumLimitReached {
            get {
                return ResourceManager.GetString("LapCountMaximumLimitReached", resourceCulture);
            }
        }
        
        public static string LapList {
            get {
                return ResourceManager.GetString("LapList", resourceCulture);
            }
        }
        
        public static string LapOperationIsDisabled {
            get {
                return ResourceManager.GetString("LapOperationIsDisabled", resourceCulture);
            }
        }
        
        public static string LapPoint {
            get {
                return ResourceManager.GetString("LapPoint", resourceCulture);
            }
        }
        
        public static string LapTime {
            get {
                return ResourceManager.GetString("LapTime", resourceCulture);
            }
        }
        
        public static string LastAcquisitionDate {
            get {
                return ResourceManager.GetString("LastAcquisitionDate", resourceCulture);
            }
        }
        
        public static string LastLapTime {
            get {
                return ResourceManager.GetString("LastLapTime", resourceCulture);
            }
        }
        
        public static string LastUpdated {
            get {
                return ResourceManager.GetString("LastUpdated", resourceCulture);
            }
        }
        
        public static string Lat {
            get {
                return ResourceManager.GetString("Lat", resourceCulture);
            }
        }
        
        public static string Later {
            get {
                return ResourceManager.GetString("Later", resourceCulture);
            }
        }
        
        public static string LatestFirmwareVersion {
            get {
                return ResourceManager.GetString("LatestFirmwareVersion", resourceCulture);
            }
        }
        
        public static string Latitude {
            get {
                return ResourceManager.GetString("Latitude", resourceCulture);
            }
        }
        
        public static string Layout {
            get {
                return ResourceManager.GetString("Layout", resourceCulture);
            }
        }
        
        public static string LCalibrationStart {
            get {
                return ResourceManager.GetString("LCalibrationStart", resourceCulture);
            }
        }
        
        public static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }
        
        public static string LeftAndRightBatteryLevelAreLow {
            get {
                return ResourceManager.GetString("LeftAndRightBatteryLevelAreLow", resourceCulture);
            }
        }
        
        public static string LeftCalStart {
            get {
                return ResourceManager.GetString("LeftCalStart", resourceCulture);
            }
        }
        
        public static string LeftExtensionShifter {
            get {
                return ResourceManager.GetString("LeftExtensionShifter", resourceCulture);
            }
        }
        
        public static string LeftExtensionShifter2 {
            get {
                return ResourceManager.GetString("LeftExtensionShifter2", resourceCulture);
            }
        }
        
        public static string LeftSensor {
            get {
                return ResourceManager.GetString("LeftSensor", resourceCulture);
            }
        }
        
        public static string LeftShifter {
            get {
                return ResourceManager.GetString("LeftShifter", resourceCulture);
            }
        }
        
        public static string LeftSideBatteryLevelIsLow {
            get {
                return ResourceManager.GetString("LeftSideBatteryLevelIsLow", resourceCulture);
            }
        }
        
        public static string LeftSignalLight {
            get {
                return ResourceManager.GetString("LeftSignalLight", resourceCulture);
            }
        }
        
        public static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }
        
        public static string Level {
            get {
                return ResourceManager.GetString("Level", resourceCulture);
            }
        }
        
        public static string LevelUnit {
            get {
                return ResourceManager.GetString("LevelUnit", resourceCulture);
            }
        }
        
        public static string License {
            get {
                return ResourceManager.GetString("License", resourceCulture);
            }
        }
        
        public static string Light {
            get {
                return ResourceManager.GetString("Light", resourceCulture);
            }
        }
        
        public static string LightType {
            get {
                return ResourceManager.GetString("LightType", resourceCulture);
            }
        }
        
        public static string LightUp1 {
            get {
                return ResourceManager.GetString("LightUp1", resourceCulture);
            }
        }
        
        public static string LightUp2 {
            get {
                return ResourceManager.GetString("LightUp2", resourceCulture);
            }
        }
        
        public static string LightUp3 {
            get {
                return ResourceManager.GetString("LightUp3", resourceCulture);
            }
        }
        
        public static string LightUp4 {
            get {
                return ResourceManager.GetString("LightUp4", resourceCulture);
            }
        }
        
        public static string LightUp5 {
            get {
                return ResourceManager.GetString("LightUp5", resourceCulture);
            }
        }
        
        public static string Line1Color {
            get {
                return ResourceManager.GetString("Line1Color", resourceCulture);
            }
        }
        
        public static string Line1ForceType {
            get {
                return ResourceManager.GetString("Line1ForceType", resourceCulture);
            }
        }
        
        public static string Line1Side {
            get {
                return ResourceManager.GetString("Line1Side", resourceCulture);
            }
        }
        
        public static string Line2Color {
            get {
                return ResourceManager.GetString("Line2Color", resourceCulture);
            }
        }
        
        public static string Line2ForceType {
            get {
                return ResourceManager.GetString("Line2ForceType", resourceCulture);
            }
        }
        
        public static string Line2Side {
            get {
                return ResourceManager.GetString("Line2Side", resourceCulture);
            }
        }
        
        public static string LineColor {
            get {
                return ResourceManager.GetString("LineColor", resourceCulture);
            }
        }
        
        public static string LinkedMenu {
            get {
                return ResourceManager.GetString("LinkedMenu", resourceCulture);
            }
        }
        
        public static string LivePartner {
            get {
                return ResourceManager.GetString("LivePartner", resourceCulture);
            }
        }
        
        public static string LivePartnerCH {
            get {
                return ResourceManager.GetString("LivePartnerCH", resourceCulture);
            }
        }
        
        public static string LiveSegment {
            get {
                return ResourceManager.GetString("LiveSegment", resourceCulture);
            }
        }
        
        public static string LiveSegmentDataTypeTarget {
            get {
                return ResourceManager.GetString("LiveSegmentDataTypeTarget", resourceCulture);
            }
        }
        
        public static string LiveSegmentValidation {
            get {
                return ResourceManager.GetString("LiveSegmentValidation", resourceCulture);
            }
        }
        
        public static string LoadSetting {
            get {
                return ResourceManager.GetString("LoadSetting", resourceCulture);
            }
        }
        
        public static string LoadType {
            get {
                return ResourceManager.GetString("LoadType", resourceCulture);
            }
        }
        
        public static string Local {
            get {
                return ResourceManager.GetString("Local", resourceCulture);
            }
        }
        
        public static string Lock {
            get {
                return ResourceManager.GetString("Lock", resourceCulture);
            }
        }
        
        public static string Locked {
            get {
                return ResourceManager.GetString("Locked", resourceCulture);
            }
        }
        
        public static string LogDataMaximumLimitReached {
            get {
                return ResourceManager.GetString("LogDataMaximumLimitReached", resourceCulture);
            }
        }
        
        public static string LogFolder {
            get {
                return ResourceManager.GetString("LogFolder", resourceCulture);
            }
        }
        
        public static string Logging {
            get {
                return ResourceManager.GetString("Logging", resourceCulture);
            }
        }
        
        public static string LoggingContinueMessage {
            get {
                return ResourceManager.GetString("LoggingContinueMessage", resourceCulture);
            }
        }
        
        public static string LoggingInterlocking {
            get {
                return ResourceManager.GetString("LoggingInterlocking", resourceCulture);
            }
        }
        
        public static string LoggingInterval {
            get {
                return ResourceManager.GetString("LoggingInterval", resourceCulture);
            }
        }
        
        public static string LoggingIsCancelled {
            get {
                return ResourceManager.GetString("LoggingIsCancelled", resourceCulture);
            }
        }
        
        public static string LoggingOperationIsDisabled {
            get {
                return ResourceManager.GetString("LoggingOperationIsDisabled", resourceCulture);
            }
        }
        
        public static string LoggingOperationIsDisabledWifiLogUp {
            get {
                return ResourceManager.GetString("LoggingOperationIsDisabledWifiLogUp", resourceCulture);
            }
        }
        
        public static string LoggingSelect {
            get {
                return ResourceManager.GetString("LoggingSelect", resourceCulture);
            }
        }
        
        public static string LoggingWillStartSoon {
            get {
                return ResourceManager.GetString("LoggingWillStartSoon", resourceCulture);
            }
        }
        
        public static string LoggingWizard {
            get {
                return ResourceManager.GetString("LoggingWizard", resourceCulture);
            }
        }
        
        public static string LoginSyvoTor {
            get {
                return ResourceManager.GetString("LoginSyvoTor", resourceCulture);
            }
        }
        
        public static string LoginDifferentAccounts {
            get {
                return ResourceManager.GetString("LoginDifferentAccounts", resourceCulture);
            }
        }
        
        public static string LoginFailed {
            get {
                return ResourceManager.GetString("LoginFailed", resourceCulture);
            }
        }
        
        public static string LogIsFull {
            get {
                return ResourceManager.GetString("LogIsFull", resourceCulture);
            }
        }
        
        public static string LogOutputIsPending {
            get {
                return ResourceManager.GetString("LogOutputIsPending", resourceCulture);
            }
        }
        
        public static string LogSelect {
            get {
                return ResourceManager.GetString("LogSelect", resourceCulture);
            }
        }
        
        public static string LogStartStop {
            get {
                return ResourceManager.GetString("LogStartStop", resourceCulture);
            }
        }
        
        public static string LogUpload {
            get {
                return ResourceManager.GetString("LogUpload", resourceCulture);
            }
        }
        
        public static string LogUploadComplete {
            get {
                return ResourceManager.GetString("LogUploadComplete", resourceCulture);
            }
        }
        
        public static string LogUploaded {
            get {
                return ResourceManager.GetString("LogUploaded", resourceCulture);
            }
        }
        
        public static string LogUploadFailedFromOffline {
            get {
                return ResourceManager.GetString("LogUploadFailedFromOffline", resourceCulture);
            }
        }
        
        public static string LogUploading {
            get {
                return ResourceManager.GetString("LogUploading", resourceCulture);
            }
        }
        
        public static string Lon {
            get {
                return ResourceManager.GetString("Lon", resourceCulture);
            }
        }
        
        public static string Longitude {
            get {
                return ResourceManager.GetString("Longitude", resourceCulture);
            }
        }
        
        public static string LongPressLeft {
            get {
                return ResourceManager.GetString("LongPressLeft", resourceCulture);
            }
        }
        
        public static string LongPressRight {
            get {
                return ResourceManager.GetString("LongPressRight", resourceCulture);
            }
        }
        
        public static string LossL {
            get {
                return ResourceManager.GetString("LossL", resourceCulture);
            }
        }
        
        public static string LossLLapAvg {
            get {
                return ResourceManager.GetString("LossLLapAvg", resourceCulture);
            }
        }
        
        public static string LossLNSecAvg {
            get {
                return ResourceManager.GetString("LossLNSecAvg", resourceCulture);
            }
        }
        
        public static string LossLR {
            get {
                return ResourceManager.GetString("LossLR", resourceCulture);
            }
        }
        
        public static string LossLRLapAvg {
            get {
                return ResourceManager.GetString("LossLRLapAvg", resourceCulture);
            }
        }
        
        public static string LossLRNSecAvg {
            get {
                return ResourceManager.GetString("LossLRNSecAvg", resourceCulture);
            }
        }
        
        public static string LossLRWOAvg {
            get {
                return ResourceManager.GetString("LossLRWOAvg", resourceCulture);
            }
        }
        
        public static string LossLWOAvg {
            get {
                return ResourceManager.GetString("LossLWOAvg", resourceCulture);
            }
        }
        
        public static string LossR {
            get {
                return ResourceManager.GetString("LossR", resourceCulture);
            }
        }
        
        public static string LossRLapAvg {
            get {
                return ResourceManager.GetString("LossRLapAvg", resourceCulture);
            }
        }
        
        public static string LossRNSecAvg {
            get {
                return ResourceManager.GetString("LossRNSecAvg", resourceCulture);
            }
        }
        
        public static string LossRWOAvg {
            get {
                return ResourceManager.GetString("LossRWOAvg", resourceCulture);
            }
        }
        
        public static string Low {
            get {
                return ResourceManager.GetString("Low", resourceCulture);
            }
        }
        
        public static string LowBattery {
            get {
                return ResourceManager.GetString("LowBattery", resourceCulture);
            }
        }
        
        public static string LowBatteryRemainWarning {
            get {
                return ResourceManager.GetString("LowBatteryRemainWarning", resourceCulture);
            }
        }
        
        public static string LowEnergyMode {
            get {
                return ResourceManager.GetString("LowEnergyMode", resourceCulture);
            }
        }
        
        public static string LRBalance {
            get {
                return ResourceManager.GetString("LRBalance", resourceCulture);
            }
        }
        
        public static string LTE {
            get {
                return ResourceManager.GetString("LTE", resourceCulture);
            }
        }
        
        public static string MacAddress {
            get {
                return ResourceManager.GetString("MacAddress", resourceCulture);
            }
        }
        
        public static string MagnetCalibration {
            get {
                return ResourceManager.GetString("MagnetCalibration", resourceCulture);
            }
        }
    }
}

namespace DeviceApp.Resource {
    public partial class AppResources {
        
        public static string PercentFTPUnit {
            get {
                return ResourceManager.GetString("PercentFTPUnit", resourceCulture);
            }
        }
        
        public static string PercentHeartRateReserveUnit {
            get {
                return ResourceManager.GetString("PercentHeartRateReserveUnit", resourceCulture);
            }
        }
        
        public static string PercentMaxUnit {
            get {
                return ResourceManager.GetString("PercentMaxUnit", resourceCulture);
            }
        }
        
        public static string PercentUnit {
            get {
                return ResourceManager.GetString("PercentUnit", resourceCulture);
            }
        }
        
        public static string PersonalRecord {
            get {
                return ResourceManager.GetString("PersonalRecord", resourceCulture);
            }
        }
        
        public static string DorlarenCorporation20112012 {
            get {
                return ResourceManager.GetString("DorlarenCorporation20112012", resourceCulture);
            }
        }
        
        public static string PleaseChangeTheBattery_ {
            get {
                return ResourceManager.GetString("PleaseChangeTheBattery.", resourceCulture);
            }
        }
        
        public static string PleaseConnectPowerSupply {
            get {
                return ResourceManager.GetString("PleaseConnectPowerSupply", resourceCulture);
            }
        }
        
        public static string PleaseDisconnectUSB {
            get {
                return ResourceManager.GetString("PleaseDisconnectUSB", resourceCulture);
            }
        }
        
        public static string PleaseDisconnectUSBAndReboot {
            get {
                return ResourceManager.GetString("PleaseDisconnectUSBAndReboot", resourceCulture);
            }
        }
        
        public static string PleaseDoNotConnectUSBToPC {
            get {
                return ResourceManager.GetString("PleaseDoNotConnectUSBToPC", resourceCulture);
            }
        }
        
        public static string PleasePerformMemoryFormat {
            get {
                return ResourceManager.GetString("PleasePerformMemoryFormat", resourceCulture);
            }
        }
        
        public static string PleasePlaceTheCA500NearTheSensor {
            get {
                return ResourceManager.GetString("PleasePlaceTheCA500NearTheSensor", resourceCulture);
            }
        }
        
        public static string PleaseReboot {
            get {
                return ResourceManager.GetString("PleaseReboot", resourceCulture);
            }
        }
        
        public static string PleaseReferToTheFollowingURL {
            get {
                return ResourceManager.GetString("PleaseReferToTheFollowingURL", resourceCulture);
            }
        }
        
        public static string PleaseRemoveUnnecessaryApplication {
            get {
                return ResourceManager.GetString("PleaseRemoveUnnecessaryApplication", resourceCulture);
            }
        }
        
        public static string PleaseRemoveUnnecessaryData {
            get {
                return ResourceManager.GetString("PleaseRemoveUnnecessaryData", resourceCulture);
            }
        }
        
        public static string PleaseRename {
            get {
                return ResourceManager.GetString("PleaseRename", resourceCulture);
            }
        }
        
        public static string PleaseResetWorkout {
            get {
                return ResourceManager.GetString("PleaseResetWorkout", resourceCulture);
            }
        }
        
        public static string PleaseRetryUpdating {
            get {
                return ResourceManager.GetString("PleaseRetryUpdating", resourceCulture);
            }
        }
        
        public static string PleaseSelectLogdata {
            get {
                return ResourceManager.GetString("PleaseSelectLogdata", resourceCulture);
            }
        }
        
        public static string PleaseSetTime {
            get {
                return ResourceManager.GetString("PleaseSetTime", resourceCulture);
            }
        }
        
        public static string PleaseSignin {
            get {
                return ResourceManager.GetString("PleaseSignin", resourceCulture);
            }
        }
        
        public static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        public static string PMSLDisconnected {
            get {
                return ResourceManager.GetString("PMSLDisconnected", resourceCulture);
            }
        }
        
        public static string PMSLRDisconnected {
            get {
                return ResourceManager.GetString("PMSLRDisconnected", resourceCulture);
            }
        }
        
        public static string PMSRDisconnected {
            get {
                return ResourceManager.GetString("PMSRDisconnected", resourceCulture);
            }
        }
        
        public static string Position {
            get {
                return ResourceManager.GetString("Position", resourceCulture);
            }
        }
        
        public static string PositionInDegree {
            get {
                return ResourceManager.GetString("PositionInDegree", resourceCulture);
            }
        }
        
        public static string PoundUnit {
            get {
                return ResourceManager.GetString("PoundUnit", resourceCulture);
            }
        }
        
        public static string Power {
            get {
                return ResourceManager.GetString("Power", resourceCulture);
            }
        }
        
        public static string Power_Label {
            get {
                return ResourceManager.GetString("Power_Label", resourceCulture);
            }
        }
        
        public static string Power3secAvg {
            get {
                return ResourceManager.GetString("Power3secAvg", resourceCulture);
            }
        }
        
        public static string Power3secAvgWkg {
            get {
                return ResourceManager.GetString("Power3secAvgWkg", resourceCulture);
            }
        }
        
        public static string Power3secAvgWlb {
            get {
                return ResourceManager.GetString("Power3secAvgWlb", resourceCulture);
            }
        }
        
        public static string PowerAlert {
            get {
                return ResourceManager.GetString("PowerAlert", resourceCulture);
            }
        }
        
        public static string PowerBalance {
            get {
                return ResourceManager.GetString("PowerBalance", resourceCulture);
            }
        }
        
        public static string PowerBalLapAvg {
            get {
                return ResourceManager.GetString("PowerBalLapAvg", resourceCulture);
            }
        }
        
        public static string PowerBalLastLapAvg {
            get {
                return ResourceManager.GetString("PowerBalLastLapAvg", resourceCulture);
            }
        }
        
        public static string PowerBalNSecAvg {
            get {
                return ResourceManager.GetString("PowerBalNSecAvg", resourceCulture);
            }
        }
        
        public static string PowerBalWOAvg {
            get {
                return ResourceManager.GetString("PowerBalWOAvg", resourceCulture);
            }
        }
        
        public static string PowerHigh {
            get {
                return ResourceManager.GetString("PowerHigh", resourceCulture);
            }
        }
        
        public static string PowerL {
            get {
                return ResourceManager.GetString("PowerL", resourceCulture);
            }
        }
        
        public static string PowerLapAvg {
            get {
                return ResourceManager.GetString("PowerLapAvg", resourceCulture);
            }
        }
        
        public static string PowerLapMax {
            get {
                return ResourceManager.GetString("PowerLapMax", resourceCulture);
            }
        }
        
        public static string PowerLastLap {
            get {
                return ResourceManager.GetString("PowerLastLap", resourceCulture);
            }
        }
        
        public static string PowerLastLapAvg {
            get {
                return ResourceManager.GetString("PowerLastLapAvg", resourceCulture);
            }
        }
        
        public static string PowerLastLapMax {
            get {
                return ResourceManager.GetString("PowerLastLapMax", resourceCulture);
            }
        }
        
        public static string PowerLevel {
            get {
                return ResourceManager.GetString("PowerLevel", resourceCulture);
            }
        }
        
        public static string PowerLLapAvg {
            get {
                return ResourceManager.GetString("PowerLLapAvg", resourceCulture);
            }
        }
        
        public static string PowerLLapMax {
            get {
                return ResourceManager.GetString("PowerLLapMax", resourceCulture);
            }
        }
        
        public static string PowerLLastLapAvg {
            get {
                return ResourceManager.GetString("PowerLLastLapAvg", resourceCulture);
            }
        }
        
        public static string PowerLLastLapMax {
            get {
                return ResourceManager.GetString("PowerLLastLapMax", resourceCulture);
            }
        }
        
        public static string PowerLNSecAvg {
            get {
                return ResourceManager.GetString("PowerLNSecAvg", resourceCulture);
            }
        }
        
        public static string PowerLow {
            get {
                return ResourceManager.GetString("PowerLow", resourceCulture);
            }
        }
        
        public static string PowerLR {
            get {
                return ResourceManager.GetString("PowerLR", resourceCulture);
            }
        }
        
        public static string PowerLRLapAvg {
            get {
                return ResourceManager.GetString("PowerLRLapAvg", resourceCulture);
            }
        }
        
        public static string PowerLRLapMax {
            get {
                return ResourceManager.GetString("PowerLRLapMax", resourceCulture);
            }
        }
        
        public static string PowerLRLastLapAvg {
            get {
                return ResourceManager.GetString("PowerLRLastLapAvg", resourceCulture);
            }
        }
        
        public static string PowerLRLastLapMax {
            get {
                return ResourceManager.GetString("PowerLRLastLapMax", resourceCulture);
            }
        }
        
        public static string PowerLRNSecAvg {
            get {
                return ResourceManager.GetString("PowerLRNSecAvg", resourceCulture);
            }
        }
        
        public static string PowerLRNSecAvgLapMax {
            get {
                return ResourceManager.GetString("PowerLRNSecAvgLapMax", resourceCulture);
            }
        }
        
        public static string PowerLRNSecAvgLastLapMax {
            get {
                return ResourceManager.GetString("PowerLRNSecAvgLastLapMax", resourceCulture);
            }
        }
        
        public static string PowerLRNSecAvgWoMax {
            get {
                return ResourceManager.GetString("PowerLRNSecAvgWoMax", resourceCulture);
            }
        }
        
        public static string PowerLRWOAvg {
            get {
                return ResourceManager.GetString("PowerLRWOAvg", resourceCulture);
            }
        }
        
        public static string PowerLRWOMax {
            get {
                return ResourceManager.GetString("PowerLRWOMax", resourceCulture);
            }
        }
        
        public static string PowerLWOAvg {
            get {
                return ResourceManager.GetString("PowerLWOAvg", resourceCulture);
            }
        }
        
        public static string PowerLWOMax {
            get {
                return ResourceManager.GetString("PowerLWOMax", resourceCulture);
            }
        }
        
        public static string PowerMeter {
            get {
                return ResourceManager.GetString("PowerMeter", resourceCulture);
            }
        }
        
        public static string PowerMeterCalibration {
            get {
                return ResourceManager.GetString("PowerMeterCalibration", resourceCulture);
            }
        }
        
        public static string PowerMeterIsNotConnected {
            get {
                return ResourceManager.GetString("PowerMeterIsNotConnected", resourceCulture);
            }
        }
        
        public static string PowerNSecAvg {
            get {
                return ResourceManager.GetString("PowerNSecAvg", resourceCulture);
            }
        }
        
        public static string PowerOffLap {
            get {
                return ResourceManager.GetString("PowerOffLap", resourceCulture);
            }
        }
        
        public static string PowerOffTime {
            get {
                return ResourceManager.GetString("PowerOffTime", resourceCulture);
            }
        }
        
        public static string PowerR {
            get {
                return ResourceManager.GetString("PowerR", resourceCulture);
            }
        }
        
        public static string PowerRatioUnit {
            get {
                return ResourceManager.GetString("PowerRatioUnit", resourceCulture);
            }
        }
        
        public static string PowerRLapAvg {
            get {
                return ResourceManager.GetString("PowerRLapAvg", resourceCulture);
            }
        }
        
        public static string PowerRLapMax {
            get {
                return ResourceManager.GetString("PowerRLapMax", resourceCulture);
            }
        }
        
        public static string PowerRLastLapAvg {
            get {
                return ResourceManager.GetString("PowerRLastLapAvg", resourceCulture);
            }
        }
        
        public static string PowerRLastLapMax {
            get {
                return ResourceManager.GetString("PowerRLastLapMax", resourceCulture);
            }
        }
        
        public static string PowerRNSecAvg {
            get {
                return ResourceManager.GetString("PowerRNSecAvg", resourceCulture);
            }
        }
        
        public static string PowerRWOAvg {
            get {
                return ResourceManager.GetString("PowerRWOAvg", resourceCulture);
            }
        }
        
        public static string PowerRWOMax {
            get {
                return ResourceManager.GetString("PowerRWOMax", resourceCulture);
            }
        }
        
        public static string PowerTraining {
            get {
                return ResourceManager.GetString("PowerTraining", resourceCulture);
            }
        }
        
        public static string PowerTrainingMin10 {
            get {
                return ResourceManager.GetString("PowerTrainingMin10", resourceCulture);
            }
        }
        
        public static string PowerTrainingMin20 {
            get {
                return ResourceManager.GetString("PowerTrainingMin20", resourceCulture);
            }
        }
        
        public static string PowerTrainingMin3 {
            get {
                return ResourceManager.GetString("PowerTrainingMin3", resourceCulture);
            }
        }
        
        public static string PowerTrainingMin5 {
            get {
                return ResourceManager.GetString("PowerTrainingMin5", resourceCulture);
            }
        }
        
        public static string PowerTransfer {
            get {
                return ResourceManager.GetString("PowerTransfer", resourceCulture);
            }
        }
        
        public static string PowerWOAvg {
            get {
                return ResourceManager.GetString("PowerWOAvg", resourceCulture);
            }
        }
        
        public static string PowerWOMax {
            get {
                return ResourceManager.GetString("PowerWOMax", resourceCulture);
            }
        }
        
        public static string PR {
            get {
                return ResourceManager.GetString("PR", resourceCulture);
            }
        }
        
        public static string PRAdvanceDelayTime {
            get {
                return ResourceManager.GetString("PRAdvanceDelayTime", resourceCulture);
            }
        }
        
        public static string Press {
            get {
                return ResourceManager.GetString("Press", resourceCulture);
            }
        }
        
        public static string PressAndHold {
            get {
                return ResourceManager.GetString("PressAndHold", resourceCulture);
            }
        }
        
        public static string Priority {
            get {
                return ResourceManager.GetString("Priority", resourceCulture);
            }
        }
        
        public static string PrivacyPolicy {
            get {
                return ResourceManager.GetString("PrivacyPolicy", resourceCulture);
            }
        }
        
        public static string ProcessDone {
            get {
                return ResourceManager.GetString("ProcessDone", resourceCulture);
            }
        }
        
        public static string ProcessFailed {
            get {
                return ResourceManager.GetString("ProcessFailed", resourceCulture);
            }
        }
        
        public static string Processing {
            get {
                return ResourceManager.GetString("Processing", resourceCulture);
            }
        }
        
        public static string Profile {
            get {
                return ResourceManager.GetString("Profile", resourceCulture);
            }
        }
        
        public static string QOM {
            get {
                return ResourceManager.GetString("QOM", resourceCulture);
            }
        }
        
        public static string QOMAdvanceDelayTime {
            get {
                return ResourceManager.GetString("QOMAdvanceDelayTime", resourceCulture);
            }
        }
        
        public static string R {
            get {
                return ResourceManager.GetString("R", resourceCulture);
            }
        }
        
        public static string Rad {
            get {
                return ResourceManager.GetString("Rad", resourceCulture);
            }
        }
        
        public static string Radial {
            get {
                return ResourceManager.GetString("Radial", resourceCulture);
            }
        }
        
        public static string RadialDirectionForce {
            get {
                return ResourceManager.GetString("RadialDirectionForce", resourceCulture);
            }
        }
        
        public static string RandomFlash {
            get {
                return ResourceManager.GetString("RandomFlash", resourceCulture);
            }
        }
        
        public static string RangeOfTheValidValues {
            get {
                return ResourceManager.GetString("RangeOfTheValidValues", resourceCulture);
            }
        }
        
        public static string Ratio {
            get {
                return ResourceManager.GetString("Ratio", resourceCulture);
            }
        }
        
        public static string RCalibrationStart {
            get {
                return ResourceManager.GetString("RCalibrationStart", resourceCulture);
            }
        }
        
        public static string RealtimeCP {
            get {
                return ResourceManager.GetString("RealtimeCP", resourceCulture);
            }
        }
        
        public static string RealtimeCPColor {
            get {
                return ResourceManager.GetString("RealtimeCPColor", resourceCulture);
            }
        }
        
        public static string Rear {
            get {
                return ResourceManager.GetString("Rear", resourceCulture);
            }
        }
        
        public static string RearDerailleur {
            get {
                return ResourceManager.GetString("RearDerailleur", resourceCulture);
            }
        }
        
        public static string Reboot {
            get {
                return ResourceManager.GetString("Reboot", resourceCulture);
            }
        }
        
        public static string RebootControlApp {
            get {
                return ResourceManager.GetString("RebootControlApp", resourceCulture);
            }
        }
        
        public static string RecoveringUnsavedLogData {
            get {
                return ResourceManager.GetString("RecoveringUnsavedLogData", resourceCulture);
            }
        }
        
        public static string Red {
            get {
                return ResourceManager.GetString("Red", resourceCulture);
            }
        }
        
        public static string RefLineColor {
            get {
                return ResourceManager.GetString("RefLineColor", resourceCulture);
            }
        }
        
        public static string Registered {
            get {
                return ResourceManager.GetString("Registered", resourceCulture);
            }
        }
        
        public static string Release {
            get {
                return ResourceManager.GetString("Release", resourceCulture);
            }
        }
        
        public static string ReleaseEnergySaving {
            get {
                return ResourceManager.GetString("ReleaseEnergySaving", resourceCulture);
            }
        }
        
        public static string ReLoginSyvoTor {
            get {
                return ResourceManager.GetString("ReLoginSyvoTor", resourceCulture);
            }
        }
        
        public static string Remain {
            get {
                return ResourceManager.GetString("Remain", resourceCulture);
            }
        }
        
        public static string RemainDist {
            get {
                return ResourceManager.GetString("RemainDist", resourceCulture);
            }
        }
        
        public static string RemainDistance {
            get {
                return ResourceManager.GetString("RemainDistance", resourceCulture);
            }
        }
        
        public static string Reminder {
            get {
                return ResourceManager.GetString("Reminder", resourceCulture);
            }
        }
        
        public static string ReminderInterval {
            get {
                return ResourceManager.GetString("ReminderInterval", resourceCulture);
            }
        }
        
        public static string Rescan {
            get {
                return ResourceManager.GetString("Rescan", resourceCulture);
            }
        }
        
        public static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }
        
        public static string ResetInterval {
            get {
                return ResourceManager.GetString("ResetInterval", resourceCulture);
            }
        }
        
        public static string ResetOperationIsDisabled {
            get {
                return ResourceManager.GetString("ResetOperationIsDisabled", resourceCulture);
            }
        }
        
        public static string ResponseWait {
            get {
                return ResourceManager.GetString("ResponseWait", resourceCulture);
            }
        }
        
        public static string Rest {
            get {
                return ResourceManager.GetString("Rest", resourceCulture);
            }
        }
        
        public static string RestartApp {
            get {
                return ResourceManager.GetString("RestartApp", resourceCulture);
            }
        }
        
        public static string RestartCA600AfterCompleted {
            get {
                return ResourceManager.GetString("RestartCA600AfterCompleted", resourceCulture);
            }
        }
        
        public static string RestartWithUpdateMode {
            get {
                return ResourceManager.GetString("RestartWithUpdateMode", resourceCulture);
            }
        }
        
        public static string Restore {
            get {
                return ResourceManager.GetString("Restore", resourceCulture);
            }
        }
        
        public static string RestoreBackupData {
            get {
                return ResourceManager.GetString("RestoreBackupData", resourceCulture);
            }
        }
        
        public static string RestTarget {
            get {
                return ResourceManager.GetString("RestTarget", resourceCulture);
            }
        }
        
        public static string RestTime {
            get {
                return ResourceManager.GetString("RestTime", resourceCulture);
            }
        }
        
        public static string Result {
            get {
                return ResourceManager.GetString("Result", resourceCulture);
            }
        }
        
        public static string RetrySoon {
            get {
                return ResourceManager.GetString("RetrySoon", resourceCulture);
            }
        }
        
        public static string Rider {
            get {
                return ResourceManager.GetString("Rider", resourceCulture);
            }
        }
        
        public static string RiderEdit {
            get {
                return ResourceManager.GetString("RiderEdit", resourceCulture);
            }
        }
        
        public static string RidingDistance {
            get {
                return ResourceManager.GetString("RidingDistance", resourceCulture);
            }
        }
        
        public static string RidingTime {
            get {
                return ResourceManager.GetString("RidingTime", resourceCulture);
            }
        }
        
        public static string Right {
            get {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }
        
        public static string RightAndLeft {
            get {
                return ResourceManager.GetString("RightAndLeft", resourceCulture);
            }
        }
        
        public static string RightCalStart {
            get {
                return ResourceManager.GetString("RightCalStart", resourceCulture);
            }
        }
        
        public static string RightExtensionShifter {
            get {
                return ResourceManager.GetString("RightExtensionShifter", resourceCulture);
            }
        }
        
        public static string RightExtensionShifter2 {
            get {
                return ResourceManager.GetString("RightExtensionShifter2", resourceCulture);
            }
        }
        
        public static string RightSensor {
            get {
                return ResourceManager.GetString("RightSensor", resourceCulture);
            }
        }
        
        public static string RightShifter {
            get {
                return ResourceManager.GetString("RightShifter", resourceCulture);
            }
        }
        
        public static string RightSideBatteryLevelIsLow {
            get {
                return ResourceManager.GetString("RightSideBatteryLevelIsLow", resourceCulture);
            }
        }
        
        public static string RightSignalLight {
            get {
                return ResourceManager.GetString("RightSignalLight", resourceCulture);
            }
        }
        
        public static string RoadSurface {
            get {
                return ResourceManager.GetString("RoadSurface", resourceCulture);
            }
        }
        
        public static string RotateSlow {
            get {
                return ResourceManager.GetString("RotateSlow", resourceCulture);
            }
        }
        
        public static string RoundPerMinuteUnit {
            get {
                return ResourceManager.GetString("RoundPerMinuteUnit", resourceCulture);
            }
        }
        
        public static string S001AddLeftSensor {
            get {
                return ResourceManager.GetString("S001AddLeftSensor", resourceCulture);
            }
        }
        
        public static string S001AddRightSensor {
            get {
                return ResourceManager.GetString("S001AddRightSensor", resourceCulture);
            }
        }
        
        public static string S001DeviceInfo {
            get {
                return ResourceManager.GetString("S001DeviceInfo", resourceCulture);
            }
        }
        
        public static string S001FWUpdate {
            get {
                return ResourceManager.GetString("S001FWUpdate", resourceCulture);
            }
        }
        
        public static string S001LeftRightIndependent {
            get {
                return ResourceManager.GetString("S001LeftRightIndependent", resourceCulture);
            }
        }
        
        public static string S001LeftRightIndependentDialog {
            get {
                return ResourceManager.GetString("S001LeftRightIndependentDialog", resourceCulture);
            }
        }
        
        public static string S001LeftRightIndependentDialogSingle {
            get {
                return ResourceManager.GetString("S001LeftRightIndependentDialogSingle", resourceCulture);
            }
        }
        
        public static string S001MagnetCalibration {
            get {
                return ResourceManager.GetString("S001MagnetCalibration", resourceCulture);
            }
        }
        
        public static string S001MaintenanceInfo {
            get {
                return ResourceManager.GetString("S001MaintenanceInfo", resourceCulture);
            }
        }
        
        public static string S001Manual {
            get {
                return ResourceManager.GetString("S001Manual", resourceCulture);
            }
        }
        
        public static string S001ManualLink {
            get {
                return ResourceManager.GetString("S001ManualLink", resourceCulture);
            }
        }
        
        public static string S001ManualLinkForPW530 {
            get {
                return ResourceManager.GetString("S001ManualLinkForPW530", resourceCulture);
            }
        }
        
        public static string S001ModeSelect {
            get {
                return ResourceManager.GetString("S001ModeSelect", resourceCulture);
            }
        }
        
        public static string S001SensorConnect {
            get {
                return ResourceManager.GetString("S001SensorConnect", resourceCulture);
            }
        }
        
        public static string S001SensorDelete {
            get {
                return ResourceManager.GetString("S001SensorDelete", resourceCulture);
            }
        }
        
        public static string S001SensorDeleteMessage {
            get {
                return ResourceManager.GetString("S001SensorDeleteMessage", resourceCulture);
            }
        }
        
        public static string S001SetupWizard {
            get {
                return ResourceManager.GetString("S001SetupWizard", resourceCulture);
            }
        }
        
        public static string S001SingleChange {
            get {
                return ResourceManager.GetString("S001SingleChange", resourceCulture);
            }
        }
        
        public static string S001Title {
            get {
                return ResourceManager.GetString("S001Title", resourceCulture);
            }
        }
        
        public static string S001ZeroCalibration {
            get {
                return ResourceManager.GetString("S001ZeroCalibration", resourceCulture);
            }
        }
        
        public static string S002Btn {
            get {
                return ResourceManager.GetString("S002Btn", resourceCulture);
            }
        }
        
        public static string S002LResult {
            get {
                return ResourceManager.GetString("S002LResult", resourceCulture);
            }
        }
        
        public static string S002ResultDisconnection {
            get {
                return ResourceManager.GetString("S002ResultDisconnection", resourceCulture);
            }
        }
        
        public static string S002ResultFailure {
            get {
                return ResourceManager.GetString("S002ResultFailure", resourceCulture);
            }
        }
        
        public static string S002ResultLowBattery {
            get {
                return ResourceManager.GetString("S002ResultLowBattery", resourceCulture);
            }
        }
        
        public static string S002ResultNoise {
            get {
                return ResourceManager.GetString("S002ResultNoise", resourceCulture);
            }
        }
        
        public static string S002ResultSuccess {
            get {
                return ResourceManager.GetString("S002ResultSuccess", resourceCulture);
            }
        }
        
        public static string S002ResultTemperature {
            get {
                return ResourceManager.GetString("S002ResultTemperature", resourceCulture);
            }
        }
        
        public static string S002ResultTrouble {
            get {
                return ResourceManager.GetString("S002ResultTrouble", resourceCulture);
            }
        }
        
        public static string S002ResultUnknown {
            get {
                return ResourceManager.GetString("S002ResultUnknown", resourceCulture);
            }
        }
        
        public static string S002RResult {
            get {
                return ResourceManager.GetString("S002RResult", resourceCulture);
            }
        }
        
        public static string S002Title {
            get {
                return ResourceManager.GetString("S002Title", resourceCulture);
            }
        }
        
        public static string S002ZeroCalibration {
            get {
                return ResourceManager.GetString("S002ZeroCalibration", resourceCulture);
            }
        }
        
        public static string S002ZeroCalibrationText {
            get {
                return ResourceManager.GetString("S002ZeroCalibrationText", resourceCulture);
            }
        }
        
        public static string S003DualModeButton {
            get {
                return ResourceManager.GetString("S003DualModeButton", resourceCulture);
            }
        }
        
        public static string S003DualModeError {
            get {
                return ResourceManager.GetString("S003DualModeError", resourceCulture);
            }
        }
        
        public static string S003DualModeErrorButton {
            get {
                return ResourceManager.GetString("S003DualModeErrorButton", resourceCulture);
            }
        }
        
        public static string S003DualPowerMode {
            get {
                return ResourceManager.GetString("S003DualPowerMode", resourceCulture);
            }
        }
        
        public static string S003ForceSwitchSingle {
            get {
                return ResourceManager.GetString("S003ForceSwitchSingle", resourceCulture);
            }
        }
        
        public static string S003Mode_Current {
            get {
                return ResourceManager.GetString("S003Mode_Current", resourceCulture);
            }
        }
        
        public static string S003Mode_DUAL {
            get {
                return ResourceManager.GetString("S003Mode_DUAL", resourceCulture);
            }
        }
        
        public static string S003Mode_SINGLE {
            get {
                return ResourceManager.GetString("S003Mode_SINGLE", resourceCulture);
            }
        }
        
        public static string S003ModeAcquiring {
            get {
                return ResourceManager.GetString("S003ModeAcquiring", resourceCulture);
            }
        }
        
        public static string S003NotModeChange {
            get {
                return ResourceManager.GetString("S003NotModeChange", resourceCulture);
            }
        }
        
        public static string S003PedalingMonitorMode {
            get {
                return ResourceManager.GetString("S003PedalingMonitorMode", resourceCulture);
            }
        }
        
        public static string S003PedalingMonitorModeGuide {
            get {
                return ResourceManager.GetString("S003PedalingMonitorModeGuide", resourceCulture);
            }
        }
        
        public static string S003PMModeButton {
            get {
                return ResourceManager.GetString("S003PMModeButton", resourceCulture);
            }
        }
        
        public static string S003sameMode {
            get {
                return ResourceManager.GetString("S003sameMode", resourceCulture);
            }
        }
        
        public static string S003SingleDualPowerModeGuide {
            get {
                return ResourceManager.GetString("S003SingleDualPowerModeGuide", resourceCulture);
            }
        }
        
        public static string S003SinglePowerMode {
            get {
                return ResourceManager.GetString("S003SinglePowerMode", resourceCulture);
            }
        }
        
        public static string S003SuccessMode {
            get {
                return ResourceManager.GetString("S003SuccessMode", resourceCulture);
            }
        }
        
        public static string S003switchingMode {
            get {
                return ResourceManager.GetString("S003switchingMode", resourceCulture);
            }
        }
        
        public static string S003Title {
            get {
                return ResourceManager.GetString("S003Title", resourceCulture);
            }
        }
        
        public static string S004CurrentVersion {
            get {
                return ResourceManager.GetString("S004CurrentVersion", resourceCulture);
            }
        }
        
        public static string S004Disconnected {
            get {
                return ResourceManager.GetString("S004Disconnected", resourceCulture);
            }
        }
        
        public static string S004Download {
            get {
                return ResourceManager.GetString("S004Download", resourceCulture);
            }
        }
        
        public static string S004Downloaded {
            get {
                return ResourceManager.GetString("S004Downloaded", resourceCulture);
            }
        }
        
        public static string S004DownloadUpdateAlert {
            get {
                return ResourceManager.GetString("S004DownloadUpdateAlert", resourceCulture);
            }
        }
        
        public static string S004DownloadUpdateAlertForDebug {
            get {
                return ResourceManager.GetString("S004DownloadUpdateAlertForDebug", resourceCulture);
            }
        }
        
        public static string S004ErrorMessage {
            get {
                return ResourceManager.GetString("S004ErrorMessage", resourceCulture);
            }
        }
        
        public static string S004Latest {
            get {
                return ResourceManager.GetString("S004Latest", resourceCulture);
            }
        }
        
        public static string S004LatestVersionLabel {
            get {
                return ResourceManager.GetString("S004LatestVersionLabel", resourceCulture);
            }
        }
        
        public static string S004Message {
            get {
                return ResourceManager.GetString("S004Message", resourceCulture);
            }
        }
        
        public static string S004Retry {
            get {
                return ResourceManager.GetString("S004Retry", resourceCulture);
            }
        }
        
        public static string S004Title {
            get {
                return ResourceManager.GetString("S004Title", resourceCulture);
            }
        }
        
        public static string S004Update {
            get {
                return ResourceManager.GetString("S004Update", resourceCulture);
            }
        }
        
        public static string S004UpdateAlert {
            get {
                return ResourceManager.GetString("S004UpdateAlert", resourceCulture);
            }
        }
        
        public static string S004UpdateAlertForDebug {
            get {
                return ResourceManager.GetString("S004UpdateAlertForDebug", resourceCulture);
            }
        }
        
        public static string S004UpdateWaiting {
            get {
                return ResourceManager.GetString("S004UpdateWaiting", resourceCulture);
            }
        }
        
        public static string S004Updating {
            get {
                return ResourceManager.GetString("S004Updating", resourceCulture);
            }
        }
        
        public static string S005Calibrating {
            get {
                return ResourceManager.GetString("S005Calibrating", resourceCulture);
            }
        }
        
        public static string S005CalibratingGuide {
            get {
                return ResourceManager.GetString("S005CalibratingGuide", resourceCulture);
            }
        }
        
        public static string S005CalibrationStart {
            get {
                return ResourceManager.GetString("S005CalibrationStart", resourceCulture);
            }
        }
        
        public static string S005Detail {
            get {
                return ResourceManager.GetString("S005Detail", resourceCulture);
            }
        }
        
        public static string S005DetailLink {
            get {
                return ResourceManager.GetString("S005DetailLink", resourceCulture);
            }
        }
        
        public static string S005Guide {
            get {
                return ResourceManager.GetString("S005Guide", resourceCulture);
            }
        }
        
        public static string S005Popup {
            get {
                return ResourceManager.GetString("S005Popup", resourceCulture);
            }
        }
        
        public static string S005Popup2 {
            get {
                return ResourceManager.GetString("S005Popup2", resourceCulture);
            }
        }
        
        public static string S005Save {
            get {
                return ResourceManager.GetString("S005Save", resourceCulture);
            }
        }
        
        public static string S005Saved {
            get {
                return ResourceManager.GetString("S005Saved", resourceCulture);
            }
        }
        
        public static string S005SaveGuide {
            get {
                return ResourceManager.GetString("S005SaveGuide", resourceCulture);
            }
        }
        
        public static string S005Title {
            get {
                return ResourceManager.GetString("S005Title", resourceCulture);
            }
        }
    }
}

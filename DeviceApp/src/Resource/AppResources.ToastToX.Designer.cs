namespace DeviceApp.Resource {
    public partial class AppResources {

        public static string ToastGoal {
            get {
                return ResourceManager.GetString("ToastGoal", resourceCulture);
            }
        }

        public static string ToastHighTemperaturePU {
            get {
                return ResourceManager.GetString("ToastHighTemperaturePU", resourceCulture);
            }
        }

        public static string ToastIntensityMessage70 {
            get {
                return ResourceManager.GetString("ToastIntensityMessage70", resourceCulture);
            }
        }

        public static string ToastIntensityMessage80 {
            get {
                return ResourceManager.GetString("ToastIntensityMessage80", resourceCulture);
            }
        }

        public static string ToastIntensityMessage90 {
            get {
                return ResourceManager.GetString("ToastIntensityMessage90", resourceCulture);
            }
        }

        public static string ToastInvalidPowerMeterQuestion {
            get {
                return ResourceManager.GetString("ToastInvalidPowerMeterQuestion", resourceCulture);
            }
        }

        public static string ToastInvalidPowerQuestion {
            get {
                return ResourceManager.GetString("ToastInvalidPowerQuestion", resourceCulture);
            }
        }

        public static string ToastLeave {
            get {
                return ResourceManager.GetString("ToastLeave", resourceCulture);
            }
        }

        public static string ToastMaxPartnerIs3People {
            get {
                return ResourceManager.GetString("ToastMaxPartnerIs3People", resourceCulture);
            }
        }

        public static string ToastOverTimeError {
            get {
                return ResourceManager.GetString("ToastOverTimeError", resourceCulture);
            }
        }

        public static string ToastSettingWithCycleComputer {
            get {
                return ResourceManager.GetString("ToastSettingWithCycleComputer", resourceCulture);
            }
        }

        public static string ToastSuccessCaptureSave {
            get {
                return ResourceManager.GetString("ToastSuccessCaptureSave", resourceCulture);
            }
        }

        public static string ToastSwitchEnergySavingMode {
            get {
                return ResourceManager.GetString("ToastSwitchEnergySavingMode", resourceCulture);
            }
        }

        public static string ToastToSwitch {
            get {
                return ResourceManager.GetString("ToastToSwitch", resourceCulture);
            }
        }

        public static string ToastTurnLeft {
            get {
                return ResourceManager.GetString("ToastTurnLeft", resourceCulture);
            }
        }

        public static string ToastTurnRight {
            get {
                return ResourceManager.GetString("ToastTurnRight", resourceCulture);
            }
        }

        public static string ToastUnderTimeError {
            get {
                return ResourceManager.GetString("ToastUnderTimeError", resourceCulture);
            }
        }

        public static string TokenExpired {
            get {
                return ResourceManager.GetString("TokenExpired", resourceCulture);
            }
        }

        public static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }

        public static string Top {
            get {
                return ResourceManager.GetString("Top", resourceCulture);
            }
        }

        public static string Torque {
            get {
                return ResourceManager.GetString("Torque", resourceCulture);
            }
        }

        public static string TorqueAdjustment {
            get {
                return ResourceManager.GetString("TorqueAdjustment", resourceCulture);
            }
        }

        public static string TorqueAngle {
            get {
                return ResourceManager.GetString("TorqueAngle", resourceCulture);
            }
        }

        public static string TorqueChart {
            get {
                return ResourceManager.GetString("TorqueChart", resourceCulture);
            }
        }

        public static string TorqueEffectiveness {
            get {
                return ResourceManager.GetString("TorqueEffectiveness", resourceCulture);
            }
        }

        public static string TorqueEffectivenessGPA {
            get {
                return ResourceManager.GetString("TorqueEffectivenessGPA", resourceCulture);
            }
        }

        public static string TorqueEffectivenessGPAL {
            get {
                return ResourceManager.GetString("TorqueEffectivenessGPAL", resourceCulture);
            }
        }

        public static string TorqueEffectivenessGPAR {
            get {
                return ResourceManager.GetString("TorqueEffectivenessGPAR", resourceCulture);
            }
        }

        public static string TorqueEffectivenessGPR {
            get {
                return ResourceManager.GetString("TorqueEffectivenessGPR", resourceCulture);
            }
        }

        public static string TorqueEffectivenessGPRL {
            get {
                return ResourceManager.GetString("TorqueEffectivenessGPRL", resourceCulture);
            }
        }

        public static string TorqueEffectivenessGPRR {
            get {
                return ResourceManager.GetString("TorqueEffectivenessGPRR", resourceCulture);
            }
        }

        public static string TorqueEffectivenessKI {
            get {
                return ResourceManager.GetString("TorqueEffectivenessKI", resourceCulture);
            }
        }

        public static string TorqueEffectivenessKIL {
            get {
                return ResourceManager.GetString("TorqueEffectivenessKIL", resourceCulture);
            }
        }

        public static string TorqueEffectivenessKIR {
            get {
                return ResourceManager.GetString("TorqueEffectivenessKIR", resourceCulture);
            }
        }

        public static string TorqueEffectivenessL {
            get {
                return ResourceManager.GetString("TorqueEffectivenessL", resourceCulture);
            }
        }

        public static string TorqueEffectivenessR {
            get {
                return ResourceManager.GetString("TorqueEffectivenessR", resourceCulture);
            }
        }

        public static string TorqueL {
            get {
                return ResourceManager.GetString("TorqueL", resourceCulture);
            }
        }

        public static string TorqueLLapAvg {
            get {
                return ResourceManager.GetString("TorqueLLapAvg", resourceCulture);
            }
        }

        public static string TorqueLLapMax {
            get {
                return ResourceManager.GetString("TorqueLLapMax", resourceCulture);
            }
        }

        public static string TorqueLLastLapAvg {
            get {
                return ResourceManager.GetString("TorqueLLastLapAvg", resourceCulture);
            }
        }

        public static string TorqueLLastLapMax {
            get {
                return ResourceManager.GetString("TorqueLLastLapMax", resourceCulture);
            }
        }

        public static string TorqueLNSecAvg {
            get {
                return ResourceManager.GetString("TorqueLNSecAvg", resourceCulture);
            }
        }

        public static string TorqueLR {
            get {
                return ResourceManager.GetString("TorqueLR", resourceCulture);
            }
        }

        public static string TorqueLRLapAvg {
            get {
                return ResourceManager.GetString("TorqueLRLapAvg", resourceCulture);
            }
        }

        public static string TorqueLRLapMax {
            get {
                return ResourceManager.GetString("TorqueLRLapMax", resourceCulture);
            }
        }

        public static string TorqueLRLastLapAvg {
            get {
                return ResourceManager.GetString("TorqueLRLastLapAvg", resourceCulture);
            }
        }

        public static string TorqueLRLastLapMax {
            get {
                return ResourceManager.GetString("TorqueLRLastLapMax", resourceCulture);
            }
        }

        public static string TorqueLRNSecAvg {
            get {
                return ResourceManager.GetString("TorqueLRNSecAvg", resourceCulture);
            }
        }

        public static string TorqueLRWOAvg {
            get {
                return ResourceManager.GetString("TorqueLRWOAvg", resourceCulture);
            }
        }

        public static string TorqueLRWOMax {
            get {
                return ResourceManager.GetString("TorqueLRWOMax", resourceCulture);
            }
        }

        public static string TorqueLWOAvg {
            get {
                return ResourceManager.GetString("TorqueLWOAvg", resourceCulture);
            }
        }

        public static string TorqueLWOMax {
            get {
                return ResourceManager.GetString("TorqueLWOMax", resourceCulture);
            }
        }

        public static string TorqueR {
            get {
                return ResourceManager.GetString("TorqueR", resourceCulture);
            }
        }

        public static string TorqueRLapAvg {
            get {
                return ResourceManager.GetString("TorqueRLapAvg", resourceCulture);
            }
        }

        public static string TorqueRLapMax {
            get {
                return ResourceManager.GetString("TorqueRLapMax", resourceCulture);
            }
        }

        public static string TorqueRLastLapAvg {
            get {
                return ResourceManager.GetString("TorqueRLastLapAvg", resourceCulture);
            }
        }

        public static string TorqueRLastLapMax {
            get {
                return ResourceManager.GetString("TorqueRLastLapMax", resourceCulture);
            }
        }

        public static string TorqueRNSecAvg {
            get {
                return ResourceManager.GetString("TorqueRNSecAvg", resourceCulture);
            }
        }

        public static string TorqueRWOAvg {
            get {
                return ResourceManager.GetString("TorqueRWOAvg", resourceCulture);
            }
        }

        public static string TorqueRWOMax {
            get {
                return ResourceManager.GetString("TorqueRWOMax", resourceCulture);
            }
        }

        public static string Total {
            get {
                return ResourceManager.GetString("Total", resourceCulture);
            }
        }

        public static string TotalDistance {
            get {
                return ResourceManager.GetString("TotalDistance", resourceCulture);
            }
        }

        public static string TotalDistanceBike {
            get {
                return ResourceManager.GetString("TotalDistanceBike", resourceCulture);
            }
        }

        public static string TotalTime {
            get {
                return ResourceManager.GetString("TotalTime", resourceCulture);
            }
        }

        public static string TotalTimeBike {
            get {
                return ResourceManager.GetString("TotalTimeBike", resourceCulture);
            }
        }

        public static string ToTheLogList {
            get {
                return ResourceManager.GetString("ToTheLogList", resourceCulture);
            }
        }

        public static string TouchAllBlueMarkersWithinXXSec {
            get {
                return ResourceManager.GetString("TouchAllBlueMarkersWithinXXSec", resourceCulture);
            }
        }

        public static string TouchCrossIntersection {
            get {
                return ResourceManager.GetString("TouchCrossIntersection", resourceCulture);
            }
        }

        public static string TouchscreenCalibration {
            get {
                return ResourceManager.GetString("TouchscreenCalibration", resourceCulture);
            }
        }

        public static string ToWizard {
            get {
                return ResourceManager.GetString("ToWizard", resourceCulture);
            }
        }

        public static string Trademark {
            get {
                return ResourceManager.GetString("Trademark", resourceCulture);
            }
        }

        public static string TrademarkTextDescription {
            get {
                return ResourceManager.GetString("TrademarkTextDescription", resourceCulture);
            }
        }

        public static string TrademarkTextIntensity {
            get {
                return ResourceManager.GetString("TrademarkTextIntensity", resourceCulture);
            }
        }

        public static string TrademarkTextNP {
            get {
                return ResourceManager.GetString("TrademarkTextNP", resourceCulture);
            }
        }

        public static string TrademarkTextTSS {
            get {
                return ResourceManager.GetString("TrademarkTextTSS", resourceCulture);
            }
        }

        public static string Traditional {
            get {
                return ResourceManager.GetString("Traditional", resourceCulture);
            }
        }

        public static string Training {
            get {
                return ResourceManager.GetString("Training", resourceCulture);
            }
        }

        public static string TrainingAssist {
            get {
                return ResourceManager.GetString("TrainingAssist", resourceCulture);
            }
        }

        public static string TrainingCountdown10s {
            get {
                return ResourceManager.GetString("TrainingCountdown10s", resourceCulture);
            }
        }

        public static string TrainingCountdown3s {
            get {
                return ResourceManager.GetString("TrainingCountdown3s", resourceCulture);
            }
        }

        public static string TrainingCountdown5s {
            get {
                return ResourceManager.GetString("TrainingCountdown5s", resourceCulture);
            }
        }

        public static string TrainingDate {
            get {
                return ResourceManager.GetString("TrainingDate", resourceCulture);
            }
        }

        public static string TrainingDeleteConfirmation {
            get {
                return ResourceManager.GetString("TrainingDeleteConfirmation", resourceCulture);
            }
        }

        public static string TrainingLink {
            get {
                return ResourceManager.GetString("TrainingLink", resourceCulture);
            }
        }

        public static string TrainingMenu {
            get {
                return ResourceManager.GetString("TrainingMenu", resourceCulture);
            }
        }

        public static string TrainingMenuDownloading {
            get {
                return ResourceManager.GetString("TrainingMenuDownloading", resourceCulture);
            }
        }

        public static string TrainingMenuSync {
            get {
                return ResourceManager.GetString("TrainingMenuSync", resourceCulture);
            }
        }

        public static string TrainingName {
            get {
                return ResourceManager.GetString("TrainingName", resourceCulture);
            }
        }

        public static string TrainingPageSet {
            get {
                return ResourceManager.GetString("TrainingPageSet", resourceCulture);
            }
        }

        public static string TrainingResetConfirmation {
            get {
                return ResourceManager.GetString("TrainingResetConfirmation", resourceCulture);
            }
        }

        public static string TrainingTargetAlertHR {
            get {
                return ResourceManager.GetString("TrainingTargetAlertHR", resourceCulture);
            }
        }

        public static string TrainingTime10 {
            get {
                return ResourceManager.GetString("TrainingTime10", resourceCulture);
            }
        }

        public static string TrainingTime20 {
            get {
                return ResourceManager.GetString("TrainingTime20", resourceCulture);
            }
        }

        public static string TrainingTime5 {
            get {
                return ResourceManager.GetString("TrainingTime5", resourceCulture);
            }
        }

        public static string TrainingTime60 {
            get {
                return ResourceManager.GetString("TrainingTime60", resourceCulture);
            }
        }

        public static string TrainingTimer {
            get {
                return ResourceManager.GetString("TrainingTimer", resourceCulture);
            }
        }

        public static string TrainingTools {
            get {
                return ResourceManager.GetString("TrainingTools", resourceCulture);
            }
        }

        public static string Transferred {
            get {
                return ResourceManager.GetString("Transferred", resourceCulture);
            }
        }

        public static string TransferredMarkDescription {
            get {
                return ResourceManager.GetString("TransferredMarkDescription", resourceCulture);
            }
        }

        public static string Transferring {
            get {
                return ResourceManager.GetString("Transferring", resourceCulture);
            }
        }

        public static string TriggerThreshold {
            get {
                return ResourceManager.GetString("TriggerThreshold", resourceCulture);
            }
        }

        public static string TSS {
            get {
                return ResourceManager.GetString("TSS", resourceCulture);
            }
        }

        public static string TurnbyTurn {
            get {
                return ResourceManager.GetString("TurnbyTurn", resourceCulture);
            }
        }

        public static string TurnByTurnLeft {
            get {
                return ResourceManager.GetString("TurnByTurnLeft", resourceCulture);
            }
        }

        public static string TurnByTurnLeftShort {
            get {
                return ResourceManager.GetString("TurnByTurnLeftShort", resourceCulture);
            }
        }

        public static string TurnByTurnRight {
            get {
                return ResourceManager.GetString("TurnByTurnRight", resourceCulture);
            }
        }

        public static string TurnByTurnRightShort {
            get {
                return ResourceManager.GetString("TurnByTurnRightShort", resourceCulture);
            }
        }

        public static string TurnByTurnStraight {
            get {
                return ResourceManager.GetString("TurnByTurnStraight", resourceCulture);
            }
        }

        public static string TurnByTurnStraightShort {
            get {
                return ResourceManager.GetString("TurnByTurnStraightShort", resourceCulture);
            }
        }

        public static string TurnByTurnUturn {
            get {
                return ResourceManager.GetString("TurnByTurnUturn", resourceCulture);
            }
        }

        public static string TurnByTurnUturnShort {
            get {
                return ResourceManager.GetString("TurnByTurnUturnShort", resourceCulture);
            }
        }

        public static string TurningPointDistance {
            get {
                return ResourceManager.GetString("TurningPointDistance", resourceCulture);
            }
        }

        public static string TurningPointMessage {
            get {
                return ResourceManager.GetString("TurningPointMessage", resourceCulture);
            }
        }

        public static string TurnLeftOrRight {
            get {
                return ResourceManager.GetString("TurnLeftOrRight", resourceCulture);
            }
        }

        public static string TurnLeftOrRightShort {
            get {
                return ResourceManager.GetString("TurnLeftOrRightShort", resourceCulture);
            }
        }

        public static string TurnOnGPSMessage {
            get {
                return ResourceManager.GetString("TurnOnGPSMessage", resourceCulture);
            }
        }

        public static string TurnSignalLeftOngoing {
            get {
                return ResourceManager.GetString("TurnSignalLeftOngoing", resourceCulture);
            }
        }

        public static string TurnSignalLeftSelfCancelling {
            get {
                return ResourceManager.GetString("TurnSignalLeftSelfCancelling", resourceCulture);
            }
        }

        public static string TurnSignalRightOngoing {
            get {
                return ResourceManager.GetString("TurnSignalRightOngoing", resourceCulture);
            }
        }

        public static string TurnSignalRightSelfCancelling {
            get {
                return ResourceManager.GetString("TurnSignalRightSelfCancelling", resourceCulture);
            }
        }

        public static string UMSisEnabled {
            get {
                return ResourceManager.GetString("UMSisEnabled", resourceCulture);
            }
        }

        public static string UnavailableLivePedalling {
            get {
                return ResourceManager.GetString("UnavailableLivePedalling", resourceCulture);
            }
        }

        public static string Units {
            get {
                return ResourceManager.GetString("Units", resourceCulture);
            }
        }

        public static string Units1 {
            get {
                return ResourceManager.GetString("Units1", resourceCulture);
            }
        }

        public static string Units2 {
            get {
                return ResourceManager.GetString("Units2", resourceCulture);
            }
        }

        public static string UnitType {
            get {
                return ResourceManager.GetString("UnitType", resourceCulture);
            }
        }

        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }

        public static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }

        public static string Unlocked {
            get {
                return ResourceManager.GetString("Unlocked", resourceCulture);
            }
        }

        public static string UnsavedLogHasWrittenOnStorage {
            get {
                return ResourceManager.GetString("UnsavedLogHasWrittenOnStorage", resourceCulture);
            }
        }

        public static string Unsupported {
            get {
                return ResourceManager.GetString("Unsupported", resourceCulture);
            }
        }

        public static string UnsupportedMapDeleted {
            get {
                return ResourceManager.GetString("UnsupportedMapDeleted", resourceCulture);
            }
        }

        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }

        public static string UpdateCompleted {
            get {
                return ResourceManager.GetString("UpdateCompleted", resourceCulture);
            }
        }

        public static string UpdateSyvoTorControl {
            get {
                return ResourceManager.GetString("UpdateSyvoTorControl", resourceCulture);
            }
        }

        public static string UpdateFailed {
            get {
                return ResourceManager.GetString("UpdateFailed", resourceCulture);
            }
        }

        public static string UpdateFirmware {
            get {
                return ResourceManager.GetString("UpdateFirmware", resourceCulture);
            }
        }

        public static string UpdateFtp {
            get {
                return ResourceManager.GetString("UpdateFtp", resourceCulture);
            }
        }

        public static string UpdateSensors {
            get {
                return ResourceManager.GetString("UpdateSensors", resourceCulture);
            }
        }

        public static string Updating {
            get {
                return ResourceManager.GetString("Updating", resourceCulture);
            }
        }

        public static string UpdatingWillContinueAfterFullyCharged {
            get {
                return ResourceManager.GetString("UpdatingWillContinueAfterFullyCharged", resourceCulture);
            }
        }

        public static string UpdatingWillStartAfterFullyCharged {
            get {
                return ResourceManager.GetString("UpdatingWillStartAfterFullyCharged", resourceCulture);
            }
        }

        public static string Upload {
            get {
                return ResourceManager.GetString("Upload", resourceCulture);
            }
        }

        public static string UploadCompleted {
            get {
                return ResourceManager.GetString("UploadCompleted", resourceCulture);
            }
        }

        public static string UploadedLogdataList {
            get {
                return ResourceManager.GetString("UploadedLogdataList", resourceCulture);
            }
        }

        public static string UploadError {
            get {
                return ResourceManager.GetString("UploadError", resourceCulture);
            }
        }

        public static string UploadFailedFromExpiredLogin {
            get {
                return ResourceManager.GetString("UploadFailedFromExpiredLogin", resourceCulture);
            }
        }

        public static string UploadFailedFromNotLogin {
            get {
                return ResourceManager.GetString("UploadFailedFromNotLogin", resourceCulture);
            }
        }

        public static string UploadIsWifiOnly {
            get {
                return ResourceManager.GetString("UploadIsWifiOnly", resourceCulture);
            }
        }

        public static string UpToLightsMsg {
            get {
                return ResourceManager.GetString("UpToLightsMsg", resourceCulture);
            }
        }

        public static string USBConnected {
            get {
                return ResourceManager.GetString("USBConnected", resourceCulture);
            }
        }

        public static string USBMassStorage {
            get {
                return ResourceManager.GetString("USBMassStorage", resourceCulture);
            }
        }

        public static string USBOverCurrent {
            get {
                return ResourceManager.GetString("USBOverCurrent", resourceCulture);
            }
        }

        public static string Username {
            get {
                return ResourceManager.GetString("Username", resourceCulture);
            }
        }

        public static string UserPoint {
            get {
                return ResourceManager.GetString("UserPoint", resourceCulture);
            }
        }

        public static string UserSettingWrong {
            get {
                return ResourceManager.GetString("UserSettingWrong", resourceCulture);
            }
        }

        public static string UseVirtualPower {
            get {
                return ResourceManager.GetString("UseVirtualPower", resourceCulture);
            }
        }

        public static string ValueGTThreshold {
            get {
                return ResourceManager.GetString("ValueGTThreshold", resourceCulture);
            }
        }

        public static string ValueLTThreshold {
            get {
                return ResourceManager.GetString("ValueLTThreshold", resourceCulture);
            }
        }

        public static string VectorChart {
            get {
                return ResourceManager.GetString("VectorChart", resourceCulture);
            }
        }

        public static string VendorID {
            get {
                return ResourceManager.GetString("VendorID", resourceCulture);
            }
        }

        public static string VersionPopup {
            get {
                return ResourceManager.GetString("VersionPopup", resourceCulture);
            }
        }

        public static string Vibration {
            get {
                return ResourceManager.GetString("Vibration", resourceCulture);
            }
        }

        public static string VibrationLapAvg {
            get {
                return ResourceManager.GetString("VibrationLapAvg", resourceCulture);
            }
        }

        public static string VibrationLapMax {
            get {
                return ResourceManager.GetString("VibrationLapMax", resourceCulture);
            }
        }

        public static string VibrationLastLapAvg {
            get {
                return ResourceManager.GetString("VibrationLastLapAvg", resourceCulture);
            }
        }

        public static string VibrationLastLapMax {
            get {
                return ResourceManager.GetString("VibrationLastLapMax", resourceCulture);
            }
        }

        public static string VibrationNSecAvg {
            get {
                return ResourceManager.GetString("VibrationNSecAvg", resourceCulture);
            }
        }

        public static string VibrationWOAvg {
            get {
                return ResourceManager.GetString("VibrationWOAvg", resourceCulture);
            }
        }

        public static string VibrationWOMax {
            get {
                return ResourceManager.GetString("VibrationWOMax", resourceCulture);
            }
        }

        public static string ViewMode {
            get {
                return ResourceManager.GetString("ViewMode", resourceCulture);
            }
        }

        public static string ViewSide {
            get {
                return ResourceManager.GetString("ViewSide", resourceCulture);
            }
        }

        public static string Violet {
            get {
                return ResourceManager.GetString("Violet", resourceCulture);
            }
        }

        public static string VirtualPower {
            get {
                return ResourceManager.GetString("VirtualPower", resourceCulture);
            }
        }

        public static string VO2MAX {
            get {
                return ResourceManager.GetString("VO2MAX", resourceCulture);
            }
        }

        public static string Volt {
            get {
                return ResourceManager.GetString("Volt", resourceCulture);
            }
        }

        public static string Waiting {
            get {
                return ResourceManager.GetString("Waiting", resourceCulture);
            }
        }

        public static string WaitingToSend {
            get {
                return ResourceManager.GetString("WaitingToSend", resourceCulture);
            }
        }

        public static string WarmUp {
            get {
                return ResourceManager.GetString("WarmUp", resourceCulture);
            }
        }

        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }

        public static string Watt {
            get {
                return ResourceManager.GetString("Watt", resourceCulture);
            }
        }

        public static string WattPerKilogramUnit {
            get {
                return ResourceManager.GetString("WattPerKilogramUnit", resourceCulture);
            }
        }

        public static string WattPerPoundUnit {
            get {
                return ResourceManager.GetString("WattPerPoundUnit", resourceCulture);
            }
        }

        public static string WattUnit {
            get {
                return ResourceManager.GetString("WattUnit", resourceCulture);
            }
        }

        public static string WeAreUnableToAnswerAnyQuestion {
            get {
                return ResourceManager.GetString("WeAreUnableToAnswerAnyQuestion", resourceCulture);
            }
        }

        public static string Weight {
            get {
                return ResourceManager.GetString("Weight", resourceCulture);
            }
        }

        public static string WeightForCalibration {
            get {
                return ResourceManager.GetString("WeightForCalibration", resourceCulture);
            }
        }

        public static string WeightTaijyu {
            get {
                return ResourceManager.GetString("WeightTaijyu", resourceCulture);
            }
        }

        public static string West {
            get {
                return ResourceManager.GetString("West", resourceCulture);
            }
        }

        public static string Wheel {
            get {
                return ResourceManager.GetString("Wheel", resourceCulture);
            }
        }

        public static string WheelCircumference {
            get {
                return ResourceManager.GetString("WheelCircumference", resourceCulture);
            }
        }

        public static string White {
            get {
                return ResourceManager.GetString("White", resourceCulture);
            }
        }

        public static string Wide {
            get {
                return ResourceManager.GetString("Wide", resourceCulture);
            }
        }

        public static string WiFi {
            get {
                return ResourceManager.GetString("WiFi", resourceCulture);
            }
        }

        public static string wifi_disabled_generic {
            get {
                return ResourceManager.GetString("wifi_disabled_generic", resourceCulture);
            }
        }

        public static string wifi_disabled_network_failure {
            get {
                return ResourceManager.GetString("wifi_disabled_network_failure", resourceCulture);
            }
        }

        public static string wifi_disabled_password_failure {
            get {
                return ResourceManager.GetString("wifi_disabled_password_failure", resourceCulture);
            }
        }

        public static string wifi_not_in_range {
            get {
                return ResourceManager.GetString("wifi_not_in_range", resourceCulture);
            }
        }

        public static string wifi_remembered {
            get {
                return ResourceManager.GetString("wifi_remembered", resourceCulture);
            }
        }

        public static string wifi_secured_first_item {
            get {
                return ResourceManager.GetString("wifi_secured_first_item", resourceCulture);
            }
        }

        public static string wifi_security_none {
            get {
                return ResourceManager.GetString("wifi_security_none", resourceCulture);
            }
        }

        public static string WiFiConnect {
            get {
                return ResourceManager.GetString("WiFiConnect", resourceCulture);
            }
        }

        public static string WiFiConnected {
            get {
                return ResourceManager.GetString("WiFiConnected", resourceCulture);
            }
        }

        public static string WifiDisable {
            get {
                return ResourceManager.GetString("WifiDisable", resourceCulture);
            }
        }

        public static string WifiDisabling {
            get {
                return ResourceManager.GetString("WifiDisabling", resourceCulture);
            }
        }

        public static string WiFiDisconnect {
            get {
                return ResourceManager.GetString("WiFiDisconnect", resourceCulture);
            }
        }

        public static string WifiEnable {
            get {
                return ResourceManager.GetString("WifiEnable", resourceCulture);
            }
        }

        public static string WifiEnabling {
            get {
                return ResourceManager.GetString("WifiEnabling", resourceCulture);
            }
        }

        public static string wifiLink {
            get {
                return ResourceManager.GetString("wifiLink", resourceCulture);
            }
        }

        public static string WifiLogUp {
            get {
                return ResourceManager.GetString("WifiLogUp", resourceCulture);
            }
        }

        public static string WifiLogUpX {
            get {
                return ResourceManager.GetString("WifiLogUpX", resourceCulture);
            }
        }

        public static string WiFiOffProcessing {
            get {
                return ResourceManager.GetString("WiFiOffProcessing", resourceCulture);
            }
        }

        public static string WiFiOnProcessing {
            get {
                return ResourceManager.GetString("WiFiOnProcessing", resourceCulture);
            }
        }

        public static string WiFiPassword {
            get {
                return ResourceManager.GetString("WiFiPassword", resourceCulture);
            }
        }

        public static string WiFiSelectOperation {
            get {
                return ResourceManager.GetString("WiFiSelectOperation", resourceCulture);
            }
        }

        public static string WiFiSettings {
            get {
                return ResourceManager.GetString("WiFiSettings", resourceCulture);
            }
        }

        public static string WindAuto {
            get {
                return ResourceManager.GetString("WindAuto", resourceCulture);
            }
        }

        public static string WindDirection {
            get {
                return ResourceManager.GetString("WindDirection", resourceCulture);
            }
        }

        public static string WindInformation {
            get {
                return ResourceManager.GetString("WindInformation", resourceCulture);
            }
        }

        public static string WindVelocity {
            get {
                return ResourceManager.GetString("WindVelocity", resourceCulture);
            }
        }

        public static string WithoutZero {
            get {
                return ResourceManager.GetString("WithoutZero", resourceCulture);
            }
        }

        public static string WithZero {
            get {
                return ResourceManager.GetString("WithZero", resourceCulture);
            }
        }

        public static string WizardConnected {
            get {
                return ResourceManager.GetString("WizardConnected", resourceCulture);
            }
        }

        public static string WizardExistSettings {
            get {
                return ResourceManager.GetString("WizardExistSettings", resourceCulture);
            }
        }

        public static string WizardWhetherToReflect {
            get {
                return ResourceManager.GetString("WizardWhetherToReflect", resourceCulture);
            }
        }

        public static string WizardWillDelete {
            get {
                return ResourceManager.GetString("WizardWillDelete", resourceCulture);
            }
        }

        public static string WizardWillReset {
            get {
                return ResourceManager.GetString("WizardWillReset", resourceCulture);
            }
        }

        public static string WorkLap {
            get {
                return ResourceManager.GetString("WorkLap", resourceCulture);
            }
        }

        public static string WorkLRLap {
            get {
                return ResourceManager.GetString("WorkLRLap", resourceCulture);
            }
        }

        public static string WorkLRWO {
            get {
                return ResourceManager.GetString("WorkLRWO", resourceCulture);
            }
        }

        public static string Workout {
            get {
                return ResourceManager.GetString("Workout", resourceCulture);
            }
        }

        public static string WorkoutInProgress {
            get {
                return ResourceManager.GetString("WorkoutInProgress", resourceCulture);
            }
        }

        public static string WorkoutTime {
            get {
                return ResourceManager.GetString("WorkoutTime", resourceCulture);
            }
        }

        public static string WorkWO {
            get {
                return ResourceManager.GetString("WorkWO", resourceCulture);
            }
        }

        public static string WwwGnuOrgLicenses {
            get {
                return ResourceManager.GetString("WwwGnuOrgLicenses", resourceCulture);
            }
        }

        public static string WwwTelsaVikCom {
            get {
                return ResourceManager.GetString("WwwTelsaVikCom", resourceCulture);
            }
        }

        public static string XAxis {
            get {
                return ResourceManager.GetString("XAxis", resourceCulture);
            }
        }

        public static string XAxisMaxValue {
            get {
                return ResourceManager.GetString("XAxisMaxValue", resourceCulture);
            }
        }

        public static string XAxisMinValue {
            get {
                return ResourceManager.GetString("XAxisMinValue", resourceCulture);
            }
        }

        public static string XRange {
            get {
                return ResourceManager.GetString("XRange", resourceCulture);
            }
        }
    }
}

/*
 * Serves localized display text as read-only static string properties. Each getter passes a fixed
 * key and resourceCulture to ResourceManager.GetString and returns the result. In every property
 * shown here the key literal is spelled exactly like the property name, so renaming one without
 * the other breaks the lookup. Nothing is cached in these getters: each read runs a new lookup, so
 * a change to resourceCulture is picked up on the next access. The result is returned unchanged,
 * with no null check, fallback text or formatting added.
 */
namespace DeviceApp.Resource {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class AppResources {

        /// <summary>
        /// Reads ResourceManager and resourceCulture at the moment the getter runs rather than
        /// capturing them once, so two reads of CalibrationStart made before and after a culture
        /// change can return different translations.
        /// </summary>
        public static string CalibrationStart {
            get {
                // The literal "CalibrationStart" is the whole lookup key and must match the
                // resource entry exactly. Reading AppResources.CalibrationStart asks for the entry
                // named "CalibrationStart" in the culture held by resourceCulture.
                return ResourceManager.GetString("CalibrationStart", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter does nothing beyond passing the key on to ResourceManager.GetString.
        /// </summary>
        public static string CalibrationTangential {
            get {
                return ResourceManager.GetString("CalibrationTangential", resourceCulture);
            }
        }
        
        /// <summary>
        /// Shares the "Calibration" prefix with its neighbours, but the lookup uses the full key,
        /// so each of the four Calibration properties has its own separate entry.
        /// </summary>
        public static string CalibrationType {
            get {
                return ResourceManager.GetString("CalibrationType", resourceCulture);
            }
        }
        
        public static string CalibrationZero {
            get {
                return ResourceManager.GetString("CalibrationZero", resourceCulture);
            }
        }
        
        /// <summary>
        /// Calories, CaloriesLap and CaloriesWO are three independent keys. Changing the text for
        /// "Calories" does not change what the two suffixed properties return, because no key is
        /// derived from another.
        /// </summary>
        public static string Calories {
            get {
                return ResourceManager.GetString("Calories", resourceCulture);
            }
        }
        
        public static string CaloriesLap {
            get {
                return ResourceManager.GetString("CaloriesLap", resourceCulture);
            }
        }
        
        /// <summary>
        /// The suffix is kept exactly as written in both the property name and the key.
        /// </summary>
        public static string CaloriesWO {
            get {
                return ResourceManager.GetString("CaloriesWO", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cancel and DialogCancel further down are separate keys. A caller that reads one does not
        /// see edits made to the other entry, even if both hold the same wording.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the stored message as one string. The getter takes no arguments, so any values
        /// that need to be inserted into the text are the caller's job.
        /// </summary>
        public static string CancelBatteryOptimizationMessage {
            get {
                return ResourceManager.GetString("CancelBatteryOptimizationMessage", resourceCulture);
            }
        }
        
        public static string CancelFirmwareDownload {
            get {
                return ResourceManager.GetString("CancelFirmwareDownload", resourceCulture);
            }
        }
        
        public static string CancelLiveSegment {
            get {
                return ResourceManager.GetString("CancelLiveSegment", resourceCulture);
            }
        }
        
        public static string CannotChangeInLogging {
            get {
                return ResourceManager.GetString("CannotChangeInLogging", resourceCulture);
            }
        }
        
        public static string CannotStartLogging {
            get {
                return ResourceManager.GetString("CannotStartLogging", resourceCulture);
            }
        }
        
        public static string Capture {
            get {
                return ResourceManager.GetString("Capture", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled letter for letter like the property. A resource entry spelled any
        /// other way would not be found by this getter.
        /// </summary>
        public static string CatchedDataIsInconsistent {
            get {
                return ResourceManager.GetString("CatchedDataIsInconsistent", resourceCulture);
            }
        }
        
        /// <summary>
        /// Seven properties from here on share the "CdA" prefix. Each one makes a separate lookup
        /// with its own full key, and none falls back to the plain "CdA" entry.
        /// </summary>
        public static string CdA {
            get {
                return ResourceManager.GetString("CdA", resourceCulture);
            }
        }
        
        /// <summary>
        /// Lookups are made one by one per read. A screen that shows several of these labels calls
        /// GetString once for each property it reads.
        /// </summary>
        public static string CdAAverage {
            get {
                return ResourceManager.GetString("CdAAverage", resourceCulture);
            }
        }
        
        public static string CdABest {
            get {
                return ResourceManager.GetString("CdABest", resourceCulture);
            }
        }
        
        public static string CdALapAverage {
            get {
                return ResourceManager.GetString("CdALapAverage", resourceCulture);
            }
        }
        
        public static string CdALapBest {
            get {
                return ResourceManager.GetString("CdALapBest", resourceCulture);
            }
        }
        
        public static string CdALastLapAverage {
            get {
                return ResourceManager.GetString("CdALastLapAverage", resourceCulture);
            }
        }
        
        public static string CdALastLapBest {
            get {
                return ResourceManager.GetString("CdALastLapBest", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key contains the letters "NSec" exactly as in the property name. Keep both spellings
        /// in step when renaming.
        /// </summary>
        public static string CdANSecAverage {
            get {
                return ResourceManager.GetString("CdANSecAverage", resourceCulture);
            }
        }
        
        public static string CellTitleAdd {
            get {
                return ResourceManager.GetString("CellTitleAdd", resourceCulture);
            }
        }
        
        /// <summary>
        /// Celsius and CelsiusUnit are two distinct entries. This code does not build one from the
        /// other.
        /// </summary>
        public static string Celsius {
            get {
                return ResourceManager.GetString("Celsius", resourceCulture);
            }
        }
        
        public static string CelsiusUnit {
            get {
                return ResourceManager.GetString("CelsiusUnit", resourceCulture);
            }
        }
        
        /// <summary>
        /// CH1, CH2 and CH3 differ only by their trailing digit, which is part of the key. Reading
        /// CH2 looks up "CH2" and never "CH1" or "CH".
        /// </summary>
        public static string CH1 {
            get {
                return ResourceManager.GetString("CH1", resourceCulture);
            }
        }
        
        public static string CH2 {
            get {
                return ResourceManager.GetString("CH2", resourceCulture);
            }
        }
        
        /// <summary>
        /// The third of the numbered keys. Adding a fourth means adding a new property with its own
        /// matching key, because nothing here builds keys from numbers.
        /// </summary>
        public static string CH3 {
            get {
                return ResourceManager.GetString("CH3", resourceCulture);
            }
        }
        
        public static string Chainrings {
            get {
                return ResourceManager.GetString("Chainrings", resourceCulture);
            }
        }
        
        /// <summary>
        /// Challenge and the five Challenge-prefixed properties after it are looked up
        /// independently, by whole key.
        /// </summary>
        public static string Challenge {
            get {
                return ResourceManager.GetString("Challenge", resourceCulture);
            }
        }
        
        public static string ChallengeComplete {
            get {
                return ResourceManager.GetString("ChallengeComplete", resourceCulture);
            }
        }
        
        /// <summary>
        /// ChallengeComplete and ChallengeCompleted differ only by the final "d". They are two
        /// different keys, so each needs its own entry.
        /// </summary>
        public static string ChallengeCompleted {
            get {
                return ResourceManager.GetString("ChallengeCompleted", resourceCulture);
            }
        }
        
        public static string ChallengeMenu {
            get {
                return ResourceManager.GetString("ChallengeMenu", resourceCulture);
            }
        }
        
        public static string ChallengeStart {
            get {
                return ResourceManager.GetString("ChallengeStart", resourceCulture);
            }
        }
        
        public static string ChallengeStop {
            get {
                return ResourceManager.GetString("ChallengeStop", resourceCulture);
            }
        }
        
        /// <summary>
        /// Change and ChangeLanguage are separate keys. Matching on a shared prefix plays no part
        /// in the lookup.
        /// </summary>
        public static string Change {
            get {
                return ResourceManager.GetString("Change", resourceCulture);
            }
        }
        
        public static string ChangeLanguage {
            get {
                return ResourceManager.GetString("ChangeLanguage", resourceCulture);
            }
        }
        
        public static string ChargeMode {
            get {
                return ResourceManager.GetString("ChargeMode", resourceCulture);
            }
        }
        
        /// <summary>
        /// Charging and ChargingInterrupted are fetched by separate calls. A missing second entry
        /// does not make the getter return the first one.
        /// </summary>
        public static string Charging {
            get {
                return ResourceManager.GetString("Charging", resourceCulture);
            }
        }
        
        public static string ChargingInterrupted {
            get {
                return ResourceManager.GetString("ChargingInterrupted", resourceCulture);
            }
        }
        
        public static string CheckBackLater {
            get {
                return ResourceManager.GetString("CheckBackLater", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like the other Check-prefixed properties, this one does no work beyond the single
        /// lookup.
        /// </summary>
        public static string CheckBatteryLevel {
            get {
                return ResourceManager.GetString("CheckBatteryLevel", resourceCulture);
            }
        }
        
        public static string CheckSensorConnection {
            get {
                return ResourceManager.GetString("CheckSensorConnection", resourceCulture);
            }
        }
        
        public static string CheckTermsOfServices {
            get {
                return ResourceManager.GetString("CheckTermsOfServices", resourceCulture);
            }
        }
        
        public static string CheckWifiStatus {
            get {
                return ResourceManager.GetString("CheckWifiStatus", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns whatever resourceCulture's lookup gives for this key. The property does not
        /// switch culture by itself for language names.
        /// </summary>
        public static string Chinese {
            get {
                return ResourceManager.GetString("Chinese", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key repeats the property name exactly, including its long compound form.
        /// </summary>
        public static string ClientCredentialsGetFailure {
            get {
                return ResourceManager.GetString("ClientCredentialsGetFailure", resourceCulture);
            }
        }
        
        public static string ClockTime {
            get {
                return ResourceManager.GetString("ClockTime", resourceCulture);
            }
        }
        
        /// <summary>
        /// Close and DialogClose further down are different keys with separate entries.
        /// </summary>
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        public static string Coach {
            get {
                return ResourceManager.GetString("Coach", resourceCulture);
            }
        }
        
        /// <summary>
        /// The next property differs only by a trailing "2".
        /// </summary>
        public static string CommonSearchDevice {
            get {
                return ResourceManager.GetString("CommonSearchDevice", resourceCulture);
            }
        }
        
        /// <summary>
        /// The "2" belongs to the key. Reading CommonSearchDevice2 looks up "CommonSearchDevice2"
        /// only, and this getter does not fall back to "CommonSearchDevice" if that entry is
        /// absent.
        /// </summary>
        public static string CommonSearchDevice2 {
            get {
                return ResourceManager.GetString("CommonSearchDevice2", resourceCulture);
            }
        }
        
        public static string Complete {
            get {
                return ResourceManager.GetString("Complete", resourceCulture);
            }
        }
        
        /// <summary>
        /// Complete and Completed are separate keys one letter apart. Using the wrong property
        /// gives the other entry's text, not an error.
        /// </summary>
        public static string Completed {
            get {
                return ResourceManager.GetString("Completed", resourceCulture);
            }
        }
        
        /// <summary>
        /// CompletedFitFile and CompletedLogTransfer each have their own entry. The shared
        /// "Completed" prefix is not used to find either one.
        /// </summary>
        public static string CompletedFitFile {
            get {
                return ResourceManager.GetString("CompletedFitFile", resourceCulture);
            }
        }
        
        public static string CompletedLogTransfer {
            get {
                return ResourceManager.GetString("CompletedLogTransfer", resourceCulture);
            }
        }
        
        /// <summary>
        /// ConditionA, ConditionB and ConditionC differ only by their last letter, which is part of
        /// each key.
        /// </summary>
        public static string ConditionA {
            get {
                return ResourceManager.GetString("ConditionA", resourceCulture);
            }
        }
        
        public static string ConditionB {
            get {
                return ResourceManager.GetString("ConditionB", resourceCulture);
            }
        }
        
        public static string ConditionC {
            get {
                return ResourceManager.GetString("ConditionC", resourceCulture);
            }
        }
        
        /// <summary>
        /// ConditionCombinations and ConditionRule are separate entries from the three lettered
        /// Condition keys above.
        /// </summary>
        public static string ConditionCombinations {
            get {
                return ResourceManager.GetString("ConditionCombinations", resourceCulture);
            }
        }
        
        public static string ConditionRule {
            get {
                return ResourceManager.GetString("ConditionRule", resourceCulture);
            }
        }
        
        public static string Confirmation {
            get {
                return ResourceManager.GetString("Confirmation", resourceCulture);
            }
        }
        
        /// <summary>
        /// The confirmation texts here are plain strings. Wiring them into a dialog, with its
        /// buttons and answers, happens in the calling code.
        /// </summary>
        public static string ConfirmDiscardLog {
            get {
                return ResourceManager.GetString("ConfirmDiscardLog", resourceCulture);
            }
        }
        
        public static string ConfirmFinishLog {
            get {
                return ResourceManager.GetString("ConfirmFinishLog", resourceCulture);
            }
        }
        
        public static string ConfirmReplaceCourse {
            get {
                return ResourceManager.GetString("ConfirmReplaceCourse", resourceCulture);
            }
        }
        
        public static string ConnectControlApp {
            get {
                return ResourceManager.GetString("ConnectControlApp", resourceCulture);
            }
        }
        
        /// <summary>
        /// Connected and Disconnected, further down, are separate lookups. Neither one's text is
        /// made from the other.
        /// </summary>
        public static string Connected {
            get {
                return ResourceManager.GetString("Connected", resourceCulture);
            }
        }
        
        public static string Connecting {
            get {
                return ResourceManager.GetString("Connecting", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key's casing, "Syvotor" with a lowercase t, is kept exactly as it appears in the
        /// property name. It must not be changed to the "SyvoTor" casing used by other keys, or the
        /// lookup will look for a different entry.
        /// </summary>
        public static string ConnectingSyvotorFailure {
            get {
                return ResourceManager.GetString("ConnectingSyvotorFailure", resourceCulture);
            }
        }
        
        public static string ConnectingWifiIsFailure {
            get {
                return ResourceManager.GetString("ConnectingWifiIsFailure", resourceCulture);
            }
        }
        
        public static string ConnectNew {
            get {
                return ResourceManager.GetString("ConnectNew", resourceCulture);
            }
        }
        
        public static string ConnectNewSensor {
            get {
                return ResourceManager.GetString("ConnectNewSensor", resourceCulture);
            }
        }
        
        /// <summary>
        /// Continue is a valid property name even though continue is a C# keyword, because the
        /// language is case-sensitive. The key keeps the same capital C.
        /// </summary>
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        public static string Contrast {
            get {
                return ResourceManager.GetString("Contrast", resourceCulture);
            }
        }
        
        public static string ControlAppOperationIsProhibited {
            get {
                return ResourceManager.GetString("ControlAppOperationIsProhibited", resourceCulture);
            }
        }
        
        public static string CoolDown {
            get {
                return ResourceManager.GetString("CoolDown", resourceCulture);
            }
        }
        
        /// <summary>
        /// CopyLtoR and CopyRtoL differ only in the order of their letters, so they are two
        /// distinct keys.
        /// </summary>
        public static string CopyLtoR {
            get {
                return ResourceManager.GetString("CopyLtoR", resourceCulture);
            }
        }
        
        public static string CopyMethod {
            get {
                return ResourceManager.GetString("CopyMethod", resourceCulture);
            }
        }
        
        public static string CopyRtoL {
            get {
                return ResourceManager.GetString("CopyRtoL", resourceCulture);
            }
        }
        
        public static string Corrupted {
            get {
                return ResourceManager.GetString("Corrupted", resourceCulture);
            }
        }
        
        /// <summary>
        /// This getter takes no values. Any detail to be shown with the message must be added by
        /// the caller.
        /// </summary>
        public static string CouldNotSetUserPoint {
            get {
                return ResourceManager.GetString("CouldNotSetUserPoint", resourceCulture);
            }
        }
        
        public static string Count {
            get {
                return ResourceManager.GetString("Count", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is read as a whole. Any count shown alongside this text comes from the caller,
        /// since the getter takes no arguments.
        /// </summary>
        public static string CountDownSeconds {
            get {
                return ResourceManager.GetString("CountDownSeconds", resourceCulture);
            }
        }
        
        public static string Course {
            get {
                return ResourceManager.GetString("Course", resourceCulture);
            }
        }
        
        public static string CourseClear {
            get {
                return ResourceManager.GetString("CourseClear", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Course-prefixed properties that follow are each a separate lookup, ordered by name
        /// with no grouping in the lookup itself.
        /// </summary>
        public static string CourseFolder {
            get {
                return ResourceManager.GetString("CourseFolder", resourceCulture);
            }
        }
        
        public static string CourseGoal {
            get {
                return ResourceManager.GetString("CourseGoal", resourceCulture);
            }
        }
        
        public static string CourseHistory {
            get {
                return ResourceManager.GetString("CourseHistory", resourceCulture);
            }
        }
        
        /// <summary>
        /// The CourseImport keys make six separate lookups. The calling code chooses which message
        /// to read.
        /// </summary>
        public static string CourseImportCannotImport {
            get {
                return ResourceManager.GetString("CourseImportCannotImport", resourceCulture);
            }
        }
        
        public static string CourseImportCourseFileName {
            get {
                return ResourceManager.GetString("CourseImportCourseFileName", resourceCulture);
            }
        }
        
        public static string CourseImportImported {
            get {
                return ResourceManager.GetString("CourseImportImported", resourceCulture);
            }
        }
        
        public static string CourseImportInvalidFileName {
            get {
                return ResourceManager.GetString("CourseImportInvalidFileName", resourceCulture);
            }
        }
        
        public static string CourseImportNotSupportedFileType {
            get {
                return ResourceManager.GetString("CourseImportNotSupportedFileType", resourceCulture);
            }
        }
        
        public static string CourseImportSameFileName {
            get {
                return ResourceManager.GetString("CourseImportSameFileName", resourceCulture);
            }
        }
        
        /// <summary>
        /// CourseIn and CourseOut are separate keys that share a stem.
        /// </summary>
        public static string CourseIn {
            get {
                return ResourceManager.GetString("CourseIn", resourceCulture);
            }
        }
        
        public static string CourseLink {
            get {
                return ResourceManager.GetString("CourseLink", resourceCulture);
            }
        }
        
        public static string CourseNotSet {
            get {
                return ResourceManager.GetString("CourseNotSet", resourceCulture);
            }
        }
        
        public static string CourseOut {
            get {
                return ResourceManager.GetString("CourseOut", resourceCulture);
            }
        }
        
        /// <summary>
        /// CourseOut1 and CourseOut2 carry their digit in the key, so each needs its own entry
        /// apart from "CourseOut".
        /// </summary>
        public static string CourseOut1 {
            get {
                return ResourceManager.GetString("CourseOut1", resourceCulture);
            }
        }
        
        public static string CourseOut2 {
            get {
                return ResourceManager.GetString("CourseOut2", resourceCulture);
            }
        }
        
        /// <summary>
        /// CourseOutAlert is looked up by its full key, separate from the numbered variants above.
        /// </summary>
        public static string CourseOutAlert {
            get {
                return ResourceManager.GetString("CourseOutAlert", resourceCulture);
            }
        }
        
        public static string CourseProfile {
            get {
                return ResourceManager.GetString("CourseProfile", resourceCulture);
            }
        }
        
        public static string CourseProfileAll {
            get {
                return ResourceManager.GetString("CourseProfileAll", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Km and Mile variants are four separate keys. These getters do not choose a unit;
        /// whichever property the caller reads decides which entry comes back.
        /// </summary>
        public static string CourseProfileNarrowKm {
            get {
                return ResourceManager.GetString("CourseProfileNarrowKm", resourceCulture);
            }
        }
        
        public static string CourseProfileNarrowMile {
            get {
                return ResourceManager.GetString("CourseProfileNarrowMile", resourceCulture);
            }
        }
        
        public static string CourseProfileWideKm {
            get {
                return ResourceManager.GetString("CourseProfileWideKm", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the last of the four unit-specific CourseProfile keys, and like the others it is
        /// not chosen by any unit setting here.
        /// </summary>
        public static string CourseProfileWideMile {
            get {
                return ResourceManager.GetString("CourseProfileWideMile", resourceCulture);
            }
        }
        
        public static string CourseSelect {
            get {
                return ResourceManager.GetString("CourseSelect", resourceCulture);
            }
        }
        
        public static string CourseStart {
            get {
                return ResourceManager.GetString("CourseStart", resourceCulture);
            }
        }
        
        public static string CourseSummary {
            get {
                return ResourceManager.GetString("CourseSummary", resourceCulture);
            }
        }
        
        /// <summary>
        /// CP and the two CP-prefixed properties after it are looked up independently by full key.
        /// </summary>
        public static string CP {
            get {
                return ResourceManager.GetString("CP", resourceCulture);
            }
        }
        
        public static string CPLapRemainTime {
            get {
                return ResourceManager.GetString("CPLapRemainTime", resourceCulture);
            }
        }
        
        public static string CPWORemainingTime {
            get {
                return ResourceManager.GetString("CPWORemainingTime", resourceCulture);
            }
        }
        
        /// <summary>
        /// CrankLength and CrankLengthSetting are two distinct entries, and the second is not built
        /// by adding a suffix to the first.
        /// </summary>
        public static string CrankLength {
            get {
                return ResourceManager.GetString("CrankLength", resourceCulture);
            }
        }
        
        public static string CrankLengthSetting {
            get {
                return ResourceManager.GetString("CrankLengthSetting", resourceCulture);
            }
        }
        
        /// <summary>
        /// CranksetType and CrankType are separate keys that differ by three letters in the middle.
        /// </summary>
        public static string CranksetType {
            get {
                return ResourceManager.GetString("CranksetType", resourceCulture);
            }
        }
        
        public static string CrankType {
            get {
                return ResourceManager.GetString("CrankType", resourceCulture);
            }
        }
        
        public static string CreateFitFile {
            get {
                return ResourceManager.GetString("CreateFitFile", resourceCulture);
            }
        }
        
        public static string CreateIntervalMenu {
            get {
                return ResourceManager.GetString("CreateIntervalMenu", resourceCulture);
            }
        }
        
        /// <summary>
        /// CreatingFitFile and CreatingLogFile differ only in the middle word, and each has its own
        /// entry.
        /// </summary>
        public static string CreatingFitFile {
            get {
                return ResourceManager.GetString("CreatingFitFile", resourceCulture);
            }
        }
        
        public static string CreatingLogFile {
            get {
                return ResourceManager.GetString("CreatingLogFile", resourceCulture);
            }
        }
        
        public static string Crr {
            get {
                return ResourceManager.GetString("Crr", resourceCulture);
            }
        }
        
        /// <summary>
        /// CuePoint and the Cue-prefixed properties below each make one separate lookup. There is
        /// no table or loop; each key is written out literally.
        /// </summary>
        public static string CuePoint {
            get {
                return ResourceManager.GetString("CuePoint", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ordinal suffixes "1st", "2nd", "3rd" and "4th" are part of the keys. A fifth would
        /// need a new property and a new entry, since no key is built from a number.
        /// </summary>
        public static string CuePoint1st {
            get {
                return ResourceManager.GetString("CuePoint1st", resourceCulture);
            }
        }
        
        public static string CuePoint2nd {
            get {
                return ResourceManager.GetString("CuePoint2nd", resourceCulture);
            }
        }
        
        public static string CuePoint3rd {
            get {
                return ResourceManager.GetString("CuePoint3rd", resourceCulture);
            }
        }
        
        public static string CuePoint4th {
            get {
                return ResourceManager.GetString("CuePoint4th", resourceCulture);
            }
        }
        
        /// <summary>
        /// The CuePoint type names from here down are looked up one key each. The caller chooses
        /// which property to read for a given cue point.
        /// </summary>
        public static string CuePointAlert {
            get {
                return ResourceManager.GetString("CuePointAlert", resourceCulture);
            }
        }
        
        public static string CuePointClimb {
            get {
                return ResourceManager.GetString("CuePointClimb", resourceCulture);
            }
        }
        
        public static string CuePointDanger {
            get {
                return ResourceManager.GetString("CuePointDanger", resourceCulture);
            }
        }
        
        public static string CuePointDistance {
            get {
                return ResourceManager.GetString("CuePointDistance", resourceCulture);
            }
        }
        
        public static string CuePointFirstAid {
            get {
                return ResourceManager.GetString("CuePointFirstAid", resourceCulture);
            }
        }
        
        public static string CuePointFood {
            get {
                return ResourceManager.GetString("CuePointFood", resourceCulture);
            }
        }
        
        public static string CuePointGeneric {
            get {
                return ResourceManager.GetString("CuePointGeneric", resourceCulture);
            }
        }
        
        public static string CuePointHC {
            get {
                return ResourceManager.GetString("CuePointHC", resourceCulture);
            }
        }
        
        public static string CuePointMessage {
            get {
                return ResourceManager.GetString("CuePointMessage", resourceCulture);
            }
        }
        
        public static string CuePointShort {
            get {
                return ResourceManager.GetString("CuePointShort", resourceCulture);
            }
        }
        
        public static string CuePointSprint {
            get {
                return ResourceManager.GetString("CuePointSprint", resourceCulture);
            }
        }
        
        public static string CuePointSummit {
            get {
                return ResourceManager.GetString("CuePointSummit", resourceCulture);
            }
        }
        
        public static string CuePointValley {
            get {
                return ResourceManager.GetString("CuePointValley", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the last CuePoint-prefixed key. CueSheet below is separate and does not share an
        /// entry with it.
        /// </summary>
        public static string CuePointWater {
            get {
                return ResourceManager.GetString("CuePointWater", resourceCulture);
            }
        }
        
        public static string CueSheet {
            get {
                return ResourceManager.GetString("CueSheet", resourceCulture);
            }
        }
        
        /// <summary>
        /// Current and the Current-prefixed properties below are separate lookups, so editing the
        /// plain "Current" entry does not affect them.
        /// </summary>
        public static string Current {
            get {
                return ResourceManager.GetString("Current", resourceCulture);
            }
        }
        
        public static string CurrentAltitude {
            get {
                return ResourceManager.GetString("CurrentAltitude", resourceCulture);
            }
        }
        
        public static string CurrentData {
            get {
                return ResourceManager.GetString("CurrentData", resourceCulture);
            }
        }
        
        public static string CurrentFile {
            get {
                return ResourceManager.GetString("CurrentFile", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns only the label text. Any version value is supplied by the caller, since the
        /// getter has no parameters.
        /// </summary>
        public static string CurrentFirmwareVersion {
            get {
                return ResourceManager.GetString("CurrentFirmwareVersion", resourceCulture);
            }
        }
        
        public static string CurrentFTP {
            get {
                return ResourceManager.GetString("CurrentFTP", resourceCulture);
            }
        }
        
        public static string CurrentLanguage {
            get {
                return ResourceManager.GetString("CurrentLanguage", resourceCulture);
            }
        }
        
        public static string CurrentOffset {
            get {
                return ResourceManager.GetString("CurrentOffset", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the entry for this key unchanged. Any numbers placed around it come from the
        /// caller.
        /// </summary>
        public static string CurrentSlashMax {
            get {
                return ResourceManager.GetString("CurrentSlashMax", resourceCulture);
            }
        }
        
        public static string CustomLight {
            get {
                return ResourceManager.GetString("CustomLight", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three CycleComputer keys are fetched independently, and each needs its own entry.
        /// </summary>
        public static string CycleComputerConnectionCut {
            get {
                return ResourceManager.GetString("CycleComputerConnectionCut", resourceCulture);
            }
        }
        
        public static string CycleComputerDisconnected {
            get {
                return ResourceManager.GetString("CycleComputerDisconnected", resourceCulture);
            }
        }
        
        public static string CycleComputerSync {
            get {
                return ResourceManager.GetString("CycleComputerSync", resourceCulture);
            }
        }
        
        /// <summary>
        /// The CycloDataItem keys keep their mixed casing exactly, because the key literal is the
        /// property name character for character.
        /// </summary>
        public static string CycloDataItemDi2 {
            get {
                return ResourceManager.GetString("CycloDataItemDi2", resourceCulture);
            }
        }
        
        /// <summary>
        /// The trailing L and R are part of these two keys, so the left and right texts are
        /// separate entries.
        /// </summary>
        public static string CycloDataItemPedalingL {
            get {
                return ResourceManager.GetString("CycloDataItemPedalingL", resourceCulture);
            }
        }
        
        public static string CycloDataItemPedalingR {
            get {
                return ResourceManager.GetString("CycloDataItemPedalingR", resourceCulture);
            }
        }
        
        public static string CycloDataItemPowerMeter {
            get {
                return ResourceManager.GetString("CycloDataItemPowerMeter", resourceCulture);
            }
        }
        
        /// <summary>
        /// SyvoTor, SyvoTorAccount, SyvoTorLogin and SyvoTorLogout use a capital T in both name and
        /// key. When adding a neighbour, copy the casing of the exact key it must match, not the
        /// casing of the nearest property.
        /// </summary>
        public static string SyvoTor {
            get {
                return ResourceManager.GetString("SyvoTor", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like the other getters, this one returns the lookup result without changing it.
        /// </summary>
        public static string SyvoTorAccount {
            get {
                return ResourceManager.GetString("SyvoTorAccount", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key starts with a lowercase letter to match the property name. The lookup is
        /// case-sensitive by default, so it does not share an entry with the "SyvoTor..." keys.
        /// </summary>
        public static string syvotorCheck {
            get {
                return ResourceManager.GetString("syvotorCheck", resourceCulture);
            }
        }
        
        /// <summary>
        /// SyvoTorLogin and SyvoTorLogout differ only in the final word, and each has its own
        /// entry.
        /// </summary>
        public static string SyvoTorLogin {
            get {
                return ResourceManager.GetString("SyvoTorLogin", resourceCulture);
            }
        }
        
        public static string SyvoTorLogout {
            get {
                return ResourceManager.GetString("SyvoTorLogout", resourceCulture);
            }
        }
        
        /// <summary>
        /// Lowercase key like syvotorCheck above. It must stay exactly as written for the
        /// lookup to succeed.
        /// </summary>
        public static string syvotorSetting {
            get {
                return ResourceManager.GetString("syvotorSetting", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key keeps the same spelling as the property name.
        /// </summary>
        public static string CycomInterlocking {
            get {
                return ResourceManager.GetString("CycomInterlocking", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the stored text for the key "DashDash". It does not build any characters itself.
        /// </summary>
        public static string DashDash {
            get {
                return ResourceManager.GetString("DashDash", resourceCulture);
            }
        }
        
        /// <summary>
        /// Data, DataCategory, DataField and the Data-prefixed keys below are each separate
        /// lookups.
        /// </summary>
        public static string Data {
            get {
                return ResourceManager.GetString("Data", resourceCulture);
            }
        }
        
        public static string DataCategory {
            get {
                return ResourceManager.GetString("DataCategory", resourceCulture);
            }
        }
        
        /// <summary>
        /// DataField and DataFields differ only by the final "s", and they are two distinct
        /// entries. Reading the wrong one gives the other text, not an error.
        /// </summary>
        public static string DataField {
            get {
                return ResourceManager.GetString("DataField", resourceCulture);
            }
        }
        
        public static string DataFieldGraphHorizontal {
            get {
                return ResourceManager.GetString("DataFieldGraphHorizontal", resourceCulture);
            }
        }
        
        public static string DataFields {
            get {
                return ResourceManager.GetString("DataFields", resourceCulture);
            }
        }
        
        public static string DataFieldsSettings {
            get {
                return ResourceManager.GetString("DataFieldsSettings", resourceCulture);
            }
        }
        
        /// <summary>
        /// DataFieldsType and DataFieldType, just below, differ by a single "s" in the middle. Each
        /// needs its own resource entry.
        /// </summary>
        public static string DataFieldsType {
            get {
                return ResourceManager.GetString("DataFieldsType", resourceCulture);
            }
        }
        
        public static string DataFieldType {
            get {
                return ResourceManager.GetString("DataFieldType", resourceCulture);
            }
        }
        
        public static string DataRadial {
            get {
                return ResourceManager.GetString("DataRadial", resourceCulture);
            }
        }
        
        public static string DataTangential {
            get {
                return ResourceManager.GetString("DataTangential", resourceCulture);
            }
        }
        
        /// <summary>
        /// DataType and DateType, a few properties down, differ by one letter and are unrelated
        /// keys. Check which one a caller means before renaming either.
        /// </summary>
        public static string DataType {
            get {
                return ResourceManager.GetString("DataType", resourceCulture);
            }
        }
        
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        public static string DateAndTime {
            get {
                return ResourceManager.GetString("DateAndTime", resourceCulture);
            }
        }
        
        /// <summary>
        /// The string is returned as stored. It is not parsed or checked here, so any use of it as
        /// a format pattern is up to the caller.
        /// </summary>
        public static string DateFormat {
            get {
                return ResourceManager.GetString("DateFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// Inside AppResources this string property hides the System.DateTime type for unqualified
        /// use, so code in any part of this class has to write System.DateTime to reach the type.
        /// Outside the class, AppResources.DateTime is just this text.
        /// </summary>
        public static string DateTime {
            get {
                return ResourceManager.GetString("DateTime", resourceCulture);
            }
        }
        
        /// <summary>
        /// DateType is a different key from DataType above, even though the names are one letter
        /// apart.
        /// </summary>
        public static string DateType {
            get {
                return ResourceManager.GetString("DateType", resourceCulture);
            }
        }
        
        public static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }
        
        public static string DaytimeMode {
            get {
                return ResourceManager.GetString("DaytimeMode", resourceCulture);
            }
        }
        
        public static string DealerMode {
            get {
                return ResourceManager.GetString("DealerMode", resourceCulture);
            }
        }
        
        public static string Decision {
            get {
                return ResourceManager.GetString("Decision", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delete, DeleteAll and Deleted each have their own entry, and the lookup never reduces a
        /// key to its stem.
        /// </summary>
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string DeleteAll {
            get {
                return ResourceManager.GetString("DeleteAll", resourceCulture);
            }
        }
        
        public static string Deleted {
            get {
                return ResourceManager.GetString("Deleted", resourceCulture);
            }
        }
        
        public static string DemoMode {
            get {
                return ResourceManager.GetString("DemoMode", resourceCulture);
            }
        }
        
        /// <summary>
        /// Detail and Details differ by one letter and are looked up as separate keys.
        /// </summary>
        public static string Detail {
            get {
                return ResourceManager.GetString("Detail", resourceCulture);
            }
        }
        
        public static string Details {
            get {
                return ResourceManager.GetString("Details", resourceCulture);
            }
        }
        
        /// <summary>
        /// Device and the Device-prefixed properties below are independent lookups.
        /// </summary>
        public static string Device {
            get {
                return ResourceManager.GetString("Device", resourceCulture);
            }
        }
        
        public static string DeviceName {
            get {
                return ResourceManager.GetString("DeviceName", resourceCulture);
            }
        }
        
        public static string DeviceNumber {
            get {
                return ResourceManager.GetString("DeviceNumber", resourceCulture);
            }
        }
        
        public static string DeviceType {
            get {
                return ResourceManager.GetString("DeviceType", resourceCulture);
            }
        }
        
        /// <summary>
        /// Di2 and the five Di2-prefixed keys after it keep the digit inside the key, so the exact
        /// string "Di2" must appear in each entry name.
        /// </summary>
        public static string Di2 {
            get {
                return ResourceManager.GetString("Di2", resourceCulture);
            }
        }
        
        public static string Di2AdjustmentFront {
            get {
                return ResourceManager.GetString("Di2AdjustmentFront", resourceCulture);
            }
        }
        
        public static string Di2AdjustmentRear {
            get {
                return ResourceManager.GetString("Di2AdjustmentRear", resourceCulture);
            }
        }
        
        /// <summary>
        /// Di2BatteryCritical and Di2BatteryLow are separate entries. These getters do not choose
        /// which one applies; the caller reads the one it needs.
        /// </summary>
        public static string Di2BatteryCritical {
            get {
                return ResourceManager.GetString("Di2BatteryCritical", resourceCulture);
            }
        }
        
        public static string Di2BatteryLow {
            get {
                return ResourceManager.GetString("Di2BatteryLow", resourceCulture);
            }
        }
        
        public static string Di2Switch {
            get {
                return ResourceManager.GetString("Di2Switch", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Dialog-prefixed keys are separate from the plain keys with the same wording, such as
        /// Cancel and Close. Each is read with its own call.
        /// </summary>
        public static string DialogCancel {
            get {
                return ResourceManager.GetString("DialogCancel", resourceCulture);
            }
        }
        
        public static string DialogClose {
            get {
                return ResourceManager.GetString("DialogClose", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the message text only. Showing it and handling the user's answer happen in the
        /// calling code.
        /// </summary>
        public static string DialogConfirmInitializePageSet {
            get {
                return ResourceManager.GetString("DialogConfirmInitializePageSet", resourceCulture);
            }
        }
        
        public static string DialogDiscard {
            get {
                return ResourceManager.GetString("DialogDiscard", resourceCulture);
            }
        }
        
        public static string DialogMapAddMessage {
            get {
                return ResourceManager.GetString("DialogMapAddMessage", resourceCulture);
            }
        }
        
        public static string DialogMapDeleteMessage {
            get {
                return ResourceManager.GetString("DialogMapDeleteMessage", resourceCulture);
            }
        }
        
        public static string DialogMapUpdateMessage {
            get {
                return ResourceManager.GetString("DialogMapUpdateMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// DialogNo and DialogYes are independent entries, and neither is derived from the other.
        /// </summary>
        public static string DialogNo {
            get {
                return ResourceManager.GetString("DialogNo", resourceCulture);
            }
        }
        
        public static string DialogOk {
            get {
                return ResourceManager.GetString("DialogOk", resourceCulture);
            }
        }
        
        public static string DialogSave {
            get {
                return ResourceManager.GetString("DialogSave", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the last of the Dialog-prefixed keys in this run.
        /// </summary>
        public static string DialogYes {
            get {
                return ResourceManager.GetString("DialogYes", resourceCulture);
            }
        }
        
        public static string DifferenceUpload {
            get {
                return ResourceManager.GetString("DifferenceUpload", resourceCulture);
            }
        }
        
        /// <summary>
        /// DirectionDestination and DirectionTransit each have a separate key.
        /// </summary>
        public static string DirectionDestination {
            get {
                return ResourceManager.GetString("DirectionDestination", resourceCulture);
            }
        }
        
        public static string DirectionTransit {
            get {
                return ResourceManager.GetString("DirectionTransit", resourceCulture);
            }
        }
        
        /// <summary>
        /// Disable and the Disabled-prefixed keys below are distinct entries, and the lookup does
        /// not match on a shared prefix.
        /// </summary>
        public static string Disable {
            get {
                return ResourceManager.GetString("Disable", resourceCulture);
            }
        }
        
        public static string DisabledBluetoothHRSensor {
            get {
                return ResourceManager.GetString("DisabledBluetoothHRSensor", resourceCulture);
            }
        }
        
        public static string DisabledBluetoothPowerTransfer {
            get {
                return ResourceManager.GetString("DisabledBluetoothPowerTransfer", resourceCulture);
            }
        }
        
        public static string DisabledLivePartnerCH {
            get {
                return ResourceManager.GetString("DisabledLivePartnerCH", resourceCulture);
            }
        }
        
        public static string DisabledLiveSegmentByLowEnergyMode {
            get {
                return ResourceManager.GetString("DisabledLiveSegmentByLowEnergyMode", resourceCulture);
            }
        }
        
        /// <summary>
        /// DisagreeButton and DisagreePopup are separate keys for separate texts.
        /// </summary>
        public static string DisagreeButton {
            get {
                return ResourceManager.GetString("DisagreeButton", resourceCulture);
            }
        }
        
        public static string DisagreePopup {
            get {
                return ResourceManager.GetString("DisagreePopup", resourceCulture);
            }
        }
        
        public static string DisconnectBLEPowerTransfer {
            get {
                return ResourceManager.GetString("DisconnectBLEPowerTransfer", resourceCulture);
            }
        }
        
        public static string Disconnected {
            get {
                return ResourceManager.GetString("Disconnected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Display and the Display-prefixed properties below are each fetched with one separate
        /// lookup.
        /// </summary>
        public static string Display {
            get {
                return ResourceManager.GetString("Display", resourceCulture);
            }
        }
        
        public static string DisplayItem {
            get {
                return ResourceManager.GetString("DisplayItem", resourceCulture);
            }
        }
        
        public static string DisplayLock {
            get {
                return ResourceManager.GetString("DisplayLock", resourceCulture);
            }
        }
        
        public static string DisplayType {
            get {
                return ResourceManager.GetString("DisplayType", resourceCulture);
            }
        }
        
        public static string DisplayTypeLevelUnit {
            get {
                return ResourceManager.GetString("DisplayTypeLevelUnit", resourceCulture);
            }
        }
        
        /// <summary>
        /// DisplayTypeNone is its own key and is not derived from DisplayType.
        /// </summary>
        public static string DisplayTypeNone {
            get {
                return ResourceManager.GetString("DisplayTypeNone", resourceCulture);
            }
        }
        
        /// <summary>
        /// Every Dist key carries its number and unit letters. In "Dist02mile" the leading zero is
        /// part of the key, so it is a different entry from "Dist2km" or "Dist20mile".
        /// </summary>
        public static string Dist02mile {
            get {
                return ResourceManager.GetString("Dist02mile", resourceCulture);
            }
        }
        
        public static string Dist05mile {
            get {
                return ResourceManager.GetString("Dist05mile", resourceCulture);
            }
        }
        
        public static string Dist06mile {
            get {
                return ResourceManager.GetString("Dist06mile", resourceCulture);
            }
        }
        
        public static string Dist100ft {
            get {
                return ResourceManager.GetString("Dist100ft", resourceCulture);
            }
        }
        
        /// <summary>
        /// Dist100km, Dist100m and Dist100mile share the digits "100" but differ in their unit
        /// suffix, so each is a distinct entry.
        /// </summary>
        public static string Dist100km {
            get {
                return ResourceManager.GetString("Dist100km", resourceCulture);
            }
        }
        
        public static string Dist100m {
            get {
                return ResourceManager.GetString("Dist100m", resourceCulture);
            }
        }
        
        public static string Dist100mile {
            get {
                return ResourceManager.GetString("Dist100mile", resourceCulture);
            }
        }
        
        /// <summary>
        /// Dist10km and Dist100km differ by one digit. A caller that picks the wrong property gets
        /// the other entry's text without any error from this getter.
        /// </summary>
        public static string Dist10km {
            get {
                return ResourceManager.GetString("Dist10km", resourceCulture);
            }
        }
        
        public static string Dist10mile {
            get {
                return ResourceManager.GetString("Dist10mile", resourceCulture);
            }
        }
        
        public static string Dist120mile {
            get {
                return ResourceManager.GetString("Dist120mile", resourceCulture);
            }
        }
        
        public static string Dist12mile {
            get {
                return ResourceManager.GetString("Dist12mile", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter does no unit conversion. Km and mile texts are separate entries, and the
        /// caller picks between them.
        /// </summary>
        public static string Dist1km {
            get {
                return ResourceManager.GetString("Dist1km", resourceCulture);
            }
        }
        
        public static string Dist1mile {
            get {
                return ResourceManager.GetString("Dist1mile", resourceCulture);
            }
        }
        
        /// <summary>
        /// Dist200ft, Dist200km and Dist200m share the number "200" but are separate entries told
        /// apart by their unit letters.
        /// </summary>
        public static string Dist200ft {
            get {
                return ResourceManager.GetString("Dist200ft", resourceCulture);
            }
        }
        
        public static string Dist200km {
            get {
                return ResourceManager.GetString("Dist200km", resourceCulture);
            }
        }
        
        public static string Dist200m {
            get {
                return ResourceManager.GetString("Dist200m", resourceCulture);
            }
        }
        
        public static string Dist20km {
            get {
                return ResourceManager.GetString("Dist20km", resourceCulture);
            }
        }
        
        public static string Dist20mile {
            get {
                return ResourceManager.GetString("Dist20mile", resourceCulture);
            }
        }
        
        /// <summary>
        /// Dist2km, Dist20km and Dist200km differ only in the count of zeros, and each is looked up
        /// by its full key.
        /// </summary>
        public static string Dist2km {
            get {
                return ResourceManager.GetString("Dist2km", resourceCulture);
            }
        }
        
        /// <summary>
        /// The last property in this run works like the others: one lookup by a key equal to its
        /// name, using resourceCulture at the time of the read.
        /// </summary>
        public static string Dist300mile {
            get {
                return ResourceManager.GetString("Dist300mile", resourceCulture);
            }
        }
    }
}

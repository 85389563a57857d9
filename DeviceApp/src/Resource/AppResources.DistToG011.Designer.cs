namespace DeviceApp.Resource {
    using System;
    
    
    public partial class AppResources {
        
        /// <summary>
        ///   Looks up a localized string similar to 30mile.
        /// </summary>
        public static string Dist30mile {
            get {
                return ResourceManager.GetString("Dist30mile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3mile.
        /// </summary>
        public static string Dist3mile {
            get {
                return ResourceManager.GetString("Dist3mile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 40mile.
        /// </summary>
        public static string Dist40mile {
            get {
                return ResourceManager.GetString("Dist40mile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 500ft.
        /// </summary>
        public static string Dist500ft {
            get {
                return ResourceManager.GetString("Dist500ft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 500km.
        /// </summary>
        public static string Dist500km {
            get {
                return ResourceManager.GetString("Dist500km", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 500m.
        /// </summary>
        public static string Dist500m {
            get {
                return ResourceManager.GetString("Dist500m", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 50km.
        /// </summary>
        public static string Dist50km {
            get {
                return ResourceManager.GetString("Dist50km", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 50m.
        /// </summary>
        public static string Dist50m {
            get {
                return ResourceManager.GetString("Dist50m", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 5km.
        /// </summary>
        public static string Dist5km {
            get {
                return ResourceManager.GetString("Dist5km", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 5mile.
        /// </summary>
        public static string Dist5mile {
            get {
                return ResourceManager.GetString("Dist5mile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 60mile.
        /// </summary>
        public static string Dist60mile {
            get {
                return ResourceManager.GetString("Dist60mile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 6mile.
        /// </summary>
        public static string Dist6mile {
            get {
                return ResourceManager.GetString("Dist6mile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distance.
        /// </summary>
        public static string Distance {
            get {
                return ResourceManager.GetString("Distance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distance Alert.
        /// </summary>
        public static string DistanceAlert {
            get {
                return ResourceManager.GetString("DistanceAlert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distance to destination.
        /// </summary>
        public static string DistanceDestination {
            get {
                return ResourceManager.GetString("DistanceDestination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distance&lt;br&gt;
        ///this lap.
        /// </summary>
        public static string DistanceLap {
            get {
                return ResourceManager.GetString("DistanceLap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distance&lt;br&gt;
        ///last lap.
        /// </summary>
        public static string DistanceLastLap {
            get {
                return ResourceManager.GetString("DistanceLastLap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distance to&lt;br&gt;
        ///next point.
        /// </summary>
        public static string DistanceNextPoint {
            get {
                return ResourceManager.GetString("DistanceNextPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distance to&lt;br&gt;
        ///starting point.
        /// </summary>
        public static string DistanceToStartingPoint {
            get {
                return ResourceManager.GetString("DistanceToStartingPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distance&lt;br&gt;
        ///transit.
        /// </summary>
        public static string DistanceTransit {
            get {
                return ResourceManager.GetString("DistanceTransit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distance&lt;br&gt;
        ///workout.
        /// </summary>
        public static string DistanceWO {
            get {
                return ResourceManager.GetString("DistanceWO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bike {0}.
        /// </summary>
        public static string Dm07_Param1 {
            get {
                return ResourceManager.GetString("Dm07_Param1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Done.
        /// </summary>
        public static string Done {
            get {
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Done(&amp;)(&amp;)_(&amp;)(&amp;)10key.
        /// </summary>
        public static string Done_Tenkey {
            get {
                return ResourceManager.GetString("Done_Tenkey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Done.
        /// </summary>
        public static string DoneForRestore {
            get {
                return ResourceManager.GetString("DoneForRestore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download completed.
        /// </summary>
        public static string DownloadCompleted {
            get {
                return ResourceManager.GetString("DownloadCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download fail.
        /// </summary>
        public static string DownloadFail {
            get {
                return ResourceManager.GetString("DownloadFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download training menu.
        /// </summary>
        public static string DownloadTrainingMenu {
            get {
                return ResourceManager.GetString("DownloadTrainingMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to save changes?.
        /// </summary>
        public static string DoYouWantToSaveChanges {
            get {
                return ResourceManager.GetString("DoYouWantToSaveChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Countdown.
        /// </summary>
        public static string DrawCountdown {
            get {
                return ResourceManager.GetString("DrawCountdown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak Average.
        /// </summary>
        public static string DrawPeakLine {
            get {
                return ResourceManager.GetString("DrawPeakLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reference value.
        /// </summary>
        public static string DrawRefLine {
            get {
                return ResourceManager.GetString("DrawRefLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Support of both active and non-active powermeter.
        /// </summary>
        public static string DualAntPower {
            get {
                return ResourceManager.GetString("DualAntPower", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dummy.
        /// </summary>
        public static string Dummy {
            get {
                return ResourceManager.GetString("Dummy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicated.
        /// </summary>
        public static string Duplicated {
            get {
                return ResourceManager.GetString("Duplicated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duration.
        /// </summary>
        public static string Duration {
            get {
                return ResourceManager.GetString("Duration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dutch.
        /// </summary>
        public static string Dutch {
            get {
                return ResourceManager.GetString("Dutch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to East.
        /// </summary>
        public static string East {
            get {
                return ResourceManager.GetString("East", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit.
        /// </summary>
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit interval menu editor.
        /// </summary>
        public static string EditIntervalMenu {
            get {
                return ResourceManager.GetString("EditIntervalMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit label.
        /// </summary>
        public static string EditLabel {
            get {
                return ResourceManager.GetString("EditLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter the content.
        /// </summary>
        public static string EditorPopPlaceholder {
            get {
                return ResourceManager.GetString("EditorPopPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit timestamp.
        /// </summary>
        public static string EditTimestamp {
            get {
                return ResourceManager.GetString("EditTimestamp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency.
        /// </summary>
        public static string Efficiency {
            get {
                return ResourceManager.GetString("Efficiency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency&lt;br&gt;
        ///average left.
        /// </summary>
        public static string EfficiencyL {
            get {
                return ResourceManager.GetString("EfficiencyL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency L/R.
        /// </summary>
        public static string EfficiencyL_R {
            get {
                return ResourceManager.GetString("EfficiencyL_R", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency L/R&lt;br&gt;
        ///lap average.
        /// </summary>
        public static string EfficiencyL_RLapAvg {
            get {
                return ResourceManager.GetString("EfficiencyL_RLapAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency L/R&lt;br&gt;
        ///lap max.
        /// </summary>
        public static string EfficiencyL_RLapMax {
            get {
                return ResourceManager.GetString("EfficiencyL_RLapMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency L/R&lt;br&gt;
        ///last lap average.
        /// </summary>
        public static string EfficiencyL_RLastLapAvg {
            get {
                return ResourceManager.GetString("EfficiencyL_RLastLapAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency L/R&lt;br&gt;
        ///last lap max.
        /// </summary>
        public static string EfficiencyL_RLastLapMax {
            get {
                return ResourceManager.GetString("EfficiencyL_RLastLapMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency L/R&lt;br&gt;
        ///n sec average.
        /// </summary>
        public static string EfficiencyL_RNSecAvg {
            get {
                return ResourceManager.GetString("EfficiencyL_RNSecAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency L/R&lt;br&gt;
        ///workout average.
        /// </summary>
        public static string EfficiencyL_RWOAvg {
            get {
                return ResourceManager.GetString("EfficiencyL_RWOAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency L/R&lt;br&gt;
        ///workout max.
        /// </summary>
        public static string EfficiencyL_RWOMax {
            get {
                return ResourceManager.GetString("EfficiencyL_RWOMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency&lt;br&gt;
        ///lap average left.
        /// </summary>
        public static string EfficiencyLLapAvg {
            get {
                return ResourceManager.GetString("EfficiencyLLapAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency&lt;br&gt;
        ///n sec average left.
        /// </summary>
        public static string EfficiencyLNSecAvg {
            get {
                return ResourceManager.GetString("EfficiencyLNSecAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency L/R.
        /// </summary>
        public static string EfficiencyLR {
            get {
                return ResourceManager.GetString("EfficiencyLR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency L/R&lt;br&gt;
        ///lap average.
        /// </summary>
        public static string EfficiencyLRLapAvg {
            get {
                return ResourceManager.GetString("EfficiencyLRLapAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency L/R&lt;br&gt;
        ///last lap average.
        /// </summary>
        public static string EfficiencyLRLastLapAvg {
            get {
                return ResourceManager.GetString("EfficiencyLRLastLapAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency L/R&lt;br&gt;
        ///n sec average.
        /// </summary>
        public static string EfficiencyLRNSecAvg {
            get {
                return ResourceManager.GetString("EfficiencyLRNSecAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency L/R&lt;br&gt;
        ///workout average.
        /// </summary>
        public static string EfficiencyLRWOAvg {
            get {
                return ResourceManager.GetString("EfficiencyLRWOAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency&lt;br&gt;
        ///workout average left.
        /// </summary>
        public static string EfficiencyLWOAvg {
            get {
                return ResourceManager.GetString("EfficiencyLWOAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency&lt;br&gt;
        ///n sec average.
        /// </summary>
        public static string EfficiencyNSecAvg {
            get {
                return ResourceManager.GetString("EfficiencyNSecAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency&lt;br&gt;
        ///average right.
        /// </summary>
        public static string EfficiencyR {
            get {
                return ResourceManager.GetString("EfficiencyR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency&lt;br&gt;
        ///lap average right.
        /// </summary>
        public static string EfficiencyRLapAvg {
            get {
                return ResourceManager.GetString("EfficiencyRLapAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency&lt;br&gt;
        ///n sec average right.
        /// </summary>
        public static string EfficiencyRNSecAvg {
            get {
                return ResourceManager.GetString("EfficiencyRNSecAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efficiency&lt;br&gt;
        ///workout average right.
        /// </summary>
        public static string EfficiencyRWOAvg {
            get {
                return ResourceManager.GetString("EfficiencyRWOAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to L/R.
        /// </summary>
        public static string ELabel {
            get {
                return ResourceManager.GetString("ELabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Elapsed time.
        /// </summary>
        public static string ElapsedTime {
            get {
                return ResourceManager.GetString("ElapsedTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Elevation gain.
        /// </summary>
        public static string ElevationGain {
            get {
                return ResourceManager.GetString("ElevationGain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Elevation gain&lt;br&gt;
        ///this lap.
        /// </summary>
        public static string ElevationGainLap {
            get {
                return ResourceManager.GetString("ElevationGainLap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Elevation gain&lt;br&gt;
        ///last lap.
        /// </summary>
        public static string ElevationGainLastLap {
            get {
                return ResourceManager.GetString("ElevationGainLastLap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Elevation gain&lt;br&gt;
        ///workout.
        /// </summary>
        public static string ElevationGainWO {
            get {
                return ResourceManager.GetString("ElevationGainWO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Elevation loss&lt;br&gt;
        ///lap.
        /// </summary>
        public static string ElevationLossLap {
            get {
                return ResourceManager.GetString("ElevationLossLap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Elevation loss&lt;br&gt;
        ///workout.
        /// </summary>
        public static string ElevationLossWO {
            get {
                return ResourceManager.GetString("ElevationLossWO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to to E-mail address (Login ID).
        /// </summary>
        public static string EmailAddress {
            get {
                return ResourceManager.GetString("EmailAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Empty.
        /// </summary>
        public static string Empty {
            get {
                return ResourceManager.GetString("Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable.
        /// </summary>
        public static string Enable {
            get {
                return ResourceManager.GetString("Enable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CH41 &amp; CH42　Bluetooth Live(Transmission)~CH43 &amp; CH44　Partner (Transmission) cannot work with Bluetooth.

        ///Be sure to turn off Bluetooth in the HOME ！&gt;WIRELESS screen.

        ///Do you want to go to the WIRELESS screen？.
        /// </summary>
        public static string EnableBluetoothLivePartnerCH {
            get {
                return ResourceManager.GetString("EnableBluetoothLivePartnerCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to In order to make &quot;$1&quot; available, Bluetooth must be enabled in the Home screen and also in Settings.

        ///Please make sure to turn on Bluetooth in the Home screen and also in Settings.

        ///Do you want to proceed?.
        /// </summary>
        public static string EnableBluetoothPowerTransfer {
            get {
                return ResourceManager.GetString("EnableBluetoothPowerTransfer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable Single Touch.
        /// </summary>
        public static string EnableSingleTouch {
            get {
                return ResourceManager.GetString("EnableSingleTouch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End User License Agreement.
        /// </summary>
        public static string EndUserLicenseAgreement {
            get {
                return ResourceManager.GetString("EndUserLicenseAgreement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to English.
        /// </summary>
        public static string English {
            get {
                return ResourceManager.GetString("English", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error code: .
        /// </summary>
        public static string ErrorCode {
            get {
                return ResourceManager.GetString("ErrorCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occurred.
        /// </summary>
        public static string ErrorOccurred {
            get {
                return ResourceManager.GetString("ErrorOccurred", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error rate.
        /// </summary>
        public static string ErrorRate {
            get {
                return ResourceManager.GetString("ErrorRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Escalation.
        /// </summary>
        public static string Escalation {
            get {
                return ResourceManager.GetString("Escalation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exit.
        /// </summary>
        public static string ExitHistoryViewer {
            get {
                return ResourceManager.GetString("ExitHistoryViewer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exit WhizMeter.
        /// </summary>
        public static string ExitWhizMeter {
            get {
                return ResourceManager.GetString("ExitWhizMeter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Login has expired.

        ///Please log in again.
        /// </summary>
        public static string ExpiredLogin {
            get {
                return ResourceManager.GetString("ExpiredLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extension Shifter 1.
        /// </summary>
        public static string ExtensionShifter1 {
            get {
                return ResourceManager.GetString("ExtensionShifter1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extension Shifter 2.
        /// </summary>
        public static string ExtensionShifter2 {
            get {
                return ResourceManager.GetString("ExtensionShifter2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extracting differential log....
        /// </summary>
        public static string extractingDiffLog {
            get {
                return ResourceManager.GetString("extractingDiffLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fahrenheit.
        /// </summary>
        public static string Fahrenheit {
            get {
                return ResourceManager.GetString("Fahrenheit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fahrenheit (°F).
        /// </summary>
        public static string FahrenheitUnit {
            get {
                return ResourceManager.GetString("FahrenheitUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed copying fit file data.
        /// </summary>
        public static string FailedFitFile {
            get {
                return ResourceManager.GetString("FailedFitFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to change.**
        /// </summary>
        public static string FailedToChange {
            get {
                return ResourceManager.GetString("FailedToChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to start USB Mass Storage Mode.**.
        /// </summary>
        public static string FailedToStartUSBMassStorage {
            get {
                return ResourceManager.GetString("FailedToStartUSBMassStorage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to update PMS training name.**.
        /// </summary>
        public static string FailedUpdatePMS {
            get {
                return ResourceManager.GetString("FailedUpdatePMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failure.
        /// </summary>
        public static string Failure {
            get {
                return ResourceManager.GetString("Failure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to get AccessToken from SyvoTor.
        /// </summary>
        public static string FailureAccessTokenGetFailure {
            get {
                return ResourceManager.GetString("FailureAccessTokenGetFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to save the ACCESS TOKEN.
        /// </summary>
        public static string FailureAccessTokenNotSave {
            get {
                return ResourceManager.GetString("FailureAccessTokenNotSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to connect your partner devices. Would you like to continue?.
        /// </summary>
        public static string FailureConnectPartner {
            get {
                return ResourceManager.GetString("FailureConnectPartner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Firmware download has failed.
        /// </summary>
        public static string FailureFirmwareDownload {
            get {
                return ResourceManager.GetString("FailureFirmwareDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to update the Firmware.

        ///Please turn off the power of the device and restart the software from the beginning.。.
        /// </summary>
        public static string FailureFirmwareUpdateProgress {
            get {
                return ResourceManager.GetString("FailureFirmwareUpdateProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not create a log file.
        /// </summary>
        public static string FailureInLogging {
            get {
                return ResourceManager.GetString("FailureInLogging", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not create log file post the sync.
        /// </summary>
        public static string FailureInLoggingAfterSync {
            get {
                return ResourceManager.GetString("FailureInLoggingAfterSync", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a valid account ID or password.
        /// </summary>
        public static string FailureInvalidAccount {
            get {
                return ResourceManager.GetString("FailureInvalidAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upload of log files to cloud service has failed.
        /// </summary>
        public static string FailureLogUpload {
            get {
                return ResourceManager.GetString("FailureLogUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not start maintenance mode.
        /// </summary>
        public static string FailureMaintenanceMode {
            get {
                return ResourceManager.GetString("FailureMaintenanceMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Map download has failed.
        /// </summary>
        public static string FailureMapDownload {
            get {
                return ResourceManager.GetString("FailureMapDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to download the map list.
        /// </summary>
        public static string FailureMapListDownloading {
            get {
                return ResourceManager.GetString("FailureMapListDownloading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameter sync has failed.
        /// </summary>
        public static string FailureParameterSync {
            get {
                return ResourceManager.GetString("FailureParameterSync", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed check the storage space.
        /// </summary>
        public static string FailureStorageSpace {
            get {
                return ResourceManager.GetString("FailureStorageSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insufficient storage space on WhizCore.
        /// </summary>
        public static string FailureStorageSpaceShortage {
            get {
                return ResourceManager.GetString("FailureStorageSpaceShortage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to download the training menu.
        /// </summary>
        public static string FailureTrainingMenuDownload {
            get {
                return ResourceManager.GetString("FailureTrainingMenuDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to connect to Wi-Fi network.
        /// </summary>
        public static string FailureWiFiConnectFail {
            get {
                return ResourceManager.GetString("FailureWiFiConnectFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to connect Wi-Fi.

        ///Do not use Wi-Fi?.
        /// </summary>
        public static string FailureWiFiDoNotUse {
            get {
                return ResourceManager.GetString("FailureWiFiDoNotUse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FAQ.
        /// </summary>
        public static string FAQ {
            get {
                return ResourceManager.GetString("FAQ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fast.
        /// </summary>
        public static string Fast {
            get {
                return ResourceManager.GetString("Fast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fastest lap.
        /// </summary>
        public static string FastestLap {
            get {
                return ResourceManager.GetString("FastestLap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to F:R.
        /// </summary>
        public static string FColonR {
            get {
                return ResourceManager.GetString("FColonR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ft.
        /// </summary>
        public static string FeetUnit {
            get {
                return ResourceManager.GetString("FeetUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Female.
        /// </summary>
        public static string Female {
            get {
                return ResourceManager.GetString("Female", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File error has occurred.
        /// </summary>
        public static string FileError {
            get {
                return ResourceManager.GetString("FileError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed copying fit file data.
        /// </summary>
        public static string FileNameIsTooLong {
            get {
                return ResourceManager.GetString("FileNameIsTooLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Segment Matching.
        /// </summary>
        public static string FindLiveSegment {
            get {
                return ResourceManager.GetString("FindLiveSegment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download the firmware.
        /// </summary>
        public static string FirmwareDownloaded {
            get {
                return ResourceManager.GetString("FirmwareDownloaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed firmware download.
        /// </summary>
        public static string FirmwareDownloadFailure {
            get {
                return ResourceManager.GetString("FirmwareDownloadFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading firmware.
        /// </summary>
        public static string FirmwareDownloading {
            get {
                return ResourceManager.GetString("FirmwareDownloading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to update firmware.
        ///Please execute the maintenance mode again.
        /// </summary>
        public static string FirmwareError {
            get {
                return ResourceManager.GetString("FirmwareError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download the firmware list.
        /// </summary>
        public static string FirmwareListDownloaded {
            get {
                return ResourceManager.GetString("FirmwareListDownloaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading firmware list.
        /// </summary>
        public static string FirmwareListDownloading {
            get {
                return ResourceManager.GetString("FirmwareListDownloading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Firmware maintenance.
        /// </summary>
        public static string FirmwareMaintenance {
            get {
                return ResourceManager.GetString("FirmwareMaintenance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating firmware.
        /// </summary>
        public static string FirmwareUpdate {
            get {
                return ResourceManager.GetString("FirmwareUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Firmware update available.
        /// </summary>
        public static string FirmwareUpdateAvailable {
            get {
                return ResourceManager.GetString("FirmwareUpdateAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Firmware update complete.
        /// </summary>
        public static string FirmwareUpdateComplete {
            get {
                return ResourceManager.GetString("FirmwareUpdateComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to update firmware.
        /// </summary>
        public static string FirmwareUpdateFailed {
            get {
                return ResourceManager.GetString("FirmwareUpdateFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Firmware version.
        /// </summary>
        public static string FirmwareVersion {
            get {
                return ResourceManager.GetString("FirmwareVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fixed wind direction.
        /// </summary>
        public static string FixedWindDirection {
            get {
                return ResourceManager.GetString("FixedWindDirection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fixed wind setting.
        /// </summary>
        public static string FixedWindSetting {
            get {
                return ResourceManager.GetString("FixedWindSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fixed wind speed.
        /// </summary>
        public static string FixedWindSpeed {
            get {
                return ResourceManager.GetString("FixedWindSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flash #1.
        /// </summary>
        public static string Flash1 {
            get {
                return ResourceManager.GetString("Flash1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flash #2.
        /// </summary>
        public static string Flash2 {
            get {
                return ResourceManager.GetString("Flash2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flash #3.
        /// </summary>
        public static string Flash3 {
            get {
                return ResourceManager.GetString("Flash3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flash memory error.
        /// </summary>
        public static string FlashMemoryError {
            get {
                return ResourceManager.GetString("FlashMemoryError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to **********.
        /// </summary>
        public static string ForAccuracyWeHaveIncluded {
            get {
                return ResourceManager.GetString("ForAccuracyWeHaveIncluded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Force angle.
        /// </summary>
        public static string ForceAngle {
            get {
                return ResourceManager.GetString("ForceAngle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Force preview.
        /// </summary>
        public static string ForcePreview {
            get {
                return ResourceManager.GetString("ForcePreview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to For updating the firmware, Please save current settings before this wizard.

        ///After saving your settings, you can exit this dialog by tapping DISCARD button from the HOME - Cockpit screen and launch this wizard from SETTINGS - DEVICE SETTINGS - UPGRADE SETTINGS - USER FULL BACKUP at the end of the WhizCore setup later..
        /// </summary>
        public static string ForUpdatingSaveCurrentSettings {
            get {
                return ResourceManager.GetString("ForUpdatingSaveCurrentSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Found Pedaling Monitor.
        /// </summary>
        public static string FoundPedalingMonitor {
            get {
                return ResourceManager.GetString("FoundPedalingMonitor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Frame size.
        /// </summary>
        public static string FrameSize {
            get {
                return ResourceManager.GetString("FrameSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to French.
        /// </summary>
        public static string French {
            get {
                return ResourceManager.GetString("French", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Front.
        /// </summary>
        public static string Front {
            get {
                return ResourceManager.GetString("Front", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FD#.
        /// </summary>
        public static string FrontDerailleur {
            get {
                return ResourceManager.GetString("FrontDerailleur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Front/Rear.
        /// </summary>
        public static string FrontSlashRear {
            get {
                return ResourceManager.GetString("FrontSlashRear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FTP.
        /// </summary>
        public static string FTP {
            get {
                return ResourceManager.GetString("FTP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 20min Test.
        /// </summary>
        public static string FTP20minTest {
            get {
                return ResourceManager.GetString("FTP20minTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Battery is full.
        /// </summary>
        public static string FullyCharged {
            get {
                return ResourceManager.GetString("FullyCharged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connection completed.
        ///Press CONTINUE button to open the NEXT dialog box to be displayed for detailed pairing settings..
        /// </summary>
        public static string FullyConnected {
            get {
                return ResourceManager.GetString("FullyConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading the firmware at PC. .
        /// </summary>
        public static string FwDownloadingWizard {
            get {
                return ResourceManager.GetString("FwDownloadingWizard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please update your device&apos;s version to the latest version.

        ///Go to &apos;Upgrade Setting&apos; menu to update your device&apos;s version..
        /// </summary>
        public static string FWUpdateBeforeRestore {
            get {
                return ResourceManager.GetString("FWUpdateBeforeRestore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version.
        /// </summary>
        public static string FWVersion {
            get {
                return ResourceManager.GetString("FWVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to By tapping GetLog, WhizCore log files are collected and sent to our cloud service.
        ///.
        /// </summary>
        public static string G001DialogMsg1 {
            get {
                return ResourceManager.GetString("G001DialogMsg1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log has been sent.
        ///.
        /// </summary>
        public static string G001DialogMsg2 {
            get {
                return ResourceManager.GetString("G001DialogMsg2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add a New Device.
        /// </summary>
        public static string G003AddNewDevice {
            get {
                return ResourceManager.GetString("G003AddNewDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mode: Sign in to the SyvoTor.
        /// </summary>
        public static string G003ConfirmLoginSyvoTor {
            get {
                return ResourceManager.GetString("G003ConfirmLoginSyvoTor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to By tapping the CONTINUE, WhizCore is cooperated with other services by our SyvoTor.
        ///Then press .
        /// </summary>
        public static string G003CooperateWithOtherServicesConfirm {
            get {
                return ResourceManager.GetString("G003CooperateWithOtherServicesConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If you use a third party bike computer (e.g. ANT+ or Bluetooth compatible bike computer), press OFF. Pedaling Monitors will still work from your WIRELESS screen. 

        ///If you actually use just a WhizCore unit, then press ON. This will ensure a stable connection with other ANT devices..
        /// </summary>
        public static string G003CycleComputerSetupConfirm {
            get {
                return ResourceManager.GetString("G003CycleComputerSetupConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Setup wizard of WhizCore is going to be started. Please follow the instructions for the pairing on the future display. If you do not start it now, WIRELESS - FIND NEW SENSOR menu in HOME or WIZARD menu in SETTINGS - DEVICE SETTINGS - WIRELESS SETTING are available later..
        /// </summary>
        public static string G003DialogToWizard {
            get {
                return ResourceManager.GetString("G003DialogToWizard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pedaling Monitor setup is ended. We recommend to display the HOME - Cockpit screen to confirm the power meter reading..
        /// </summary>
        public static string G003FinishWizard {
            get {
                return ResourceManager.GetString("G003FinishWizard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The firmware of WhizCore is updated. So this wizard will not start.
        ///Please manually start it from the WIRELESS - FIND NEW SENSOR menu in HOME or WIZARD menu in SETTINGS - DEVICE SETTINGS -  WIRELESS SETTING.
        ///If you are obsessed to start pairing wizard for FW update (and overwrite pairing), please tap the button upper right here..
        /// </summary>
        public static string G003FirmwareUpdatePopupMsg {
            get {
                return ResourceManager.GetString("G003FirmwareUpdatePopupMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GO TO DETAIL SETTINGS.
        /// </summary>
        public static string G003GoToDetailSettings {
            get {
                return ResourceManager.GetString("G003GoToDetailSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log receiving....
        /// </summary>
        public static string G003LogReceiving {
            get {
                return ResourceManager.GetString("G003LogReceiving", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log sending....
        /// </summary>
        public static string G003LogSending {
            get {
                return ResourceManager.GetString("G003LogSending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cycle Board is not found...
        /// </summary>
        public static string G003NoDevice {
            get {
                return ResourceManager.GetString("G003NoDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Compatibility Support (3rd party bike computer).
        /// </summary>
        public static string G003SetupWizardPopup {
            get {
                return ResourceManager.GetString("G003SetupWizardPopup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pedaling Monitor setup wizard in WhizCore is started. So this wizard will not start. 
        ///Please manually start Setup Wizard from the HOME - Cockpit - WIRELESS - FIND NEW SENSOR menu or SETTINGS - DEVICE SETTINGS -  WIRELESS SETTING - WIZARD menu, etc..
        /// </summary>
        public static string G003SetupWizardPopupNotPMSMode {
            get {
                return ResourceManager.GetString("G003SetupWizardPopupNotPMSMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WhizCore is ready to pair with PC. Pairing is completed when the connection appears on the screen..
        /// </summary>
        public static string G004SubTitle {
            get {
                return ResourceManager.GetString("G004SubTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PC PAIRING.
        /// </summary>
        public static string G004Title {
            get {
                return ResourceManager.GetString("G004Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Acquiring data from the Cycle Board....
        /// </summary>
        public static string G005AcquiringDataCycleComputer {
            get {
                return ResourceManager.GetString("G005AcquiringDataCycleComputer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Acquiring data from the power meter....
        /// </summary>
        public static string G005AcquiringDataPMS {
            get {
                return ResourceManager.GetString("G005AcquiringDataPMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connecting to the Cycle Board....
        /// </summary>
        public static string G005ConnectingCycleComputer {
            get {
                return ResourceManager.GetString("G005ConnectingCycleComputer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connecting to the power meter....
        /// </summary>
        public static string G005ConnectingPMS {
            get {
                return ResourceManager.GetString("G005ConnectingPMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connecting to the Product....
        /// </summary>
        public static string G005ConnectingPW530 {
            get {
                return ResourceManager.GetString("G005ConnectingPW530", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If the connection fails, please turn your power off and turn it on again.
        ///Then, perform the wireless sensor installation again. .
        /// </summary>
        public static string G005DialogConnectionFailed {
            get {
                return ResourceManager.GetString("G005DialogConnectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select the registered power meter for your device. Registration of the pedal meter not used is canceled when starting a new registration. .
        /// </summary>
        public static string G005ListFooter {
            get {
                return ResourceManager.GetString("G005ListFooter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select the power meter.
        /// </summary>
        public static string G005ListHeader {
            get {
                return ResourceManager.GetString("G005ListHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Power meter registration failed. Turn of the cranking for a while and please do pairing once again..
        /// </summary>
        public static string G005PairPMSError {
            get {
                return ResourceManager.GetString("G005PairPMSError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SETUP WIZARD.
        /// </summary>
        public static string G005Title {
            get {
                return ResourceManager.GetString("G005Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Terms of Service.
        /// </summary>
        public static string G006AboutDeviceApp {
            get {
                return ResourceManager.GetString("G006AboutDeviceApp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All rights reserved.
        /// </summary>
        public static string G006AllRightReserved {
            get {
                return ResourceManager.GetString("G006AllRightReserved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyvoTor.
        /// </summary>
        public static string G006AppTitle {
            get {
                return ResourceManager.GetString("G006AppTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contact Us.
        /// </summary>
        public static string G006ContactUs {
            get {
                return ResourceManager.GetString("G006ContactUs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized address of the contact page.
        /// </summary>
        public static string G006ContactUsLink {
            get {
                return ResourceManager.GetString("G006ContactUsLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized address of the copyright page.
        /// </summary>
        public static string G006Copyright {
            get {
                return ResourceManager.GetString("G006Copyright", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyvoTor certification completed.
        /// </summary>
        public static string G006SyvotorAuthenticated {
            get {
                return ResourceManager.GetString("G006SyvotorAuthenticated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyvoTor log transfer.
        /// </summary>
        public static string G006SyvotorLog {
            get {
                return ResourceManager.GetString("G006SyvotorLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyvoTor Setting.
        /// </summary>
        public static string G006SyvotorSetting {
            get {
                return ResourceManager.GetString("G006SyvotorSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyvoTor log Untransferred log Log.
        /// </summary>
        public static string G006SyvotorUntransmittedLog {
            get {
                return ResourceManager.GetString("G006SyvotorUntransmittedLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DeviceApp Settings.
        /// </summary>
        public static string G006DeviceAppSetting {
            get {
                return ResourceManager.GetString("G006DeviceAppSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License Agreement.
        /// </summary>
        public static string G006LicenseAgreement {
            get {
                return ResourceManager.GetString("G006LicenseAgreement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other Services.
        ///.
        /// </summary>
        public static string G006OtherServices {
            get {
                return ResourceManager.GetString("G006OtherServices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Privacy Policy.
        /// </summary>
        public static string G006PrivacyPolicy {
            get {
                return ResourceManager.GetString("G006PrivacyPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rider Settings.
        ///.
        /// </summary>
        public static string G006RiderSetting {
            get {
                return ResourceManager.GetString("G006RiderSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Terms of Service.
        /// </summary>
        public static string G006TermsOfService {
            get {
                return ResourceManager.GetString("G006TermsOfService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Help.
        /// </summary>
        public static string G006Title {
            get {
                return ResourceManager.GetString("G006Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not signed in.
        /// </summary>
        public static string G007NotLoggedIn {
            get {
                return ResourceManager.GetString("G007NotLoggedIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LOG TRANSFER.
        /// </summary>
        public static string G007Title {
            get {
                return ResourceManager.GetString("G007Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failure.
        /// </summary>
        public static string G008AlertLabel {
            get {
                return ResourceManager.GetString("G008AlertLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The log file transfer to the cloud has failed..
        /// </summary>
        public static string G008FirstLabel {
            get {
                return ResourceManager.GetString("G008FirstLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please check if the login to the cloud&apos;s and the network connection of your device are valid..
        /// </summary>
        public static string G008FirstLabelForAndroid {
            get {
                return ResourceManager.GetString("G008FirstLabelForAndroid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not retrieve log data. Please follow the steps below to confirm your device&apos;s network connection.

        ///1. Go to Settings Menu.

        ///2. Select Log Settings. Check to see if the log level is set to INFO or above.

        ///3. &apos;Write&apos; a new log file by starting &amp; stopping a training session.

        ///4. Select Live CH42 on the Wireless Menu Screen and turn on BLUETOOTH LIVE.

        ///5. Go to Settings Menu and select &apos;Log Transfer Settings&apos;. Please try either WIFI or CS SYNC manual transfer..
        /// </summary>
        public static string G008LogFileNotFound {
            get {
                return ResourceManager.GetString("G008LogFileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upload Log.
        /// </summary>
        public static string G008ReUploadButton {
            get {
                return ResourceManager.GetString("G008ReUploadButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LOG TRANSFER.
        /// </summary>
        public static string G008Title {
            get {
                return ResourceManager.GetString("G008Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failure.
        /// </summary>
        public static string G009AlertLabel {
            get {
                return ResourceManager.GetString("G009AlertLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not delete the course settings..
        /// </summary>
        public static string G009CannotDelete {
            get {
                return ResourceManager.GetString("G009CannotDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not find the course settings.
        /// </summary>
        public static string G009CourseFileNotFound {
            get {
                return ResourceManager.GetString("G009CourseFileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to send course settings data to the device..
        /// </summary>
        public static string G009CourseTransferToCa600 {
            get {
                return ResourceManager.GetString("G009CourseTransferToCa600", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import.
        /// </summary>
        public static string G009IMPORT {
            get {
                return ResourceManager.GetString("G009IMPORT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import.
        ///(.
        /// </summary>
        public static string G009IMPORTm {
            get {
                return ResourceManager.GetString("G009IMPORTm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ride with GPS.
        /// </summary>
        public static string G009RideWithGPS {
            get {
                return ResourceManager.GetString("G009RideWithGPS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ride with GPS(.
        /// </summary>
        public static string G009RideWithGPSm {
            get {
                return ResourceManager.GetString("G009RideWithGPSm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to yyyyMMdd.
        /// </summary>
        public static string G009RouteDate {
            get {
                return ResourceManager.GetString("G009RouteDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to km.
        /// </summary>
        public static string G009Routekm {
            get {
                return ResourceManager.GetString("G009Routekm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to STRAVA.
        /// </summary>
        public static string G009STRAVA {
            get {
                return ResourceManager.GetString("G009STRAVA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to STRAVA(.
        /// </summary>
        public static string G009STRAVAm {
            get {
                return ResourceManager.GetString("G009STRAVAm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COURSE SETTING.
        /// </summary>
        public static string G009Title {
            get {
                return ResourceManager.GetString("G009Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Course.
        /// </summary>
        public static string G009Yabisu1 {
            get {
                return ResourceManager.GetString("G009Yabisu1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Course.km.
        /// </summary>
        public static string G009Yabisu1km {
            get {
                return ResourceManager.GetString("G009Yabisu1km", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Course.
        /// </summary>
        public static string G009Yabisu2 {
            get {
                return ResourceManager.GetString("G009Yabisu2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Course.km.
        /// </summary>
        public static string G009Yabisu2km {
            get {
                return ResourceManager.GetString("G009Yabisu2km", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Communication cannot be limited to WiFi connections only when power transfer is active or wireless sync is set to bluetooth.
        /// </summary>
        public static string G010CommunicationLimitWiFi {
            get {
                return ResourceManager.GetString("G010CommunicationLimitWiFi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DD.MM.YYYY.
        /// </summary>
        public static string G010DateTypeDDMMYYYY {
            get {
                return ResourceManager.GetString("G010DateTypeDDMMYYYY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MM.DD.YYYY.
        /// </summary>
        public static string G010DateTypeMMDDYYYY {
            get {
                return ResourceManager.GetString("G010DateTypeMMDDYYYY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to YYYY.MM.DD.
        /// </summary>
        public static string G010DateTypeYYYYMMDD {
            get {
                return ResourceManager.GetString("G010DateTypeYYYYMMDD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upload communication is through WiFi only. Not possible to run bluetooth and WiFi at the same time.
        /// </summary>
        public static string G010UploadLimitWiFiConnect {
            get {
                return ResourceManager.GetString("G010UploadLimitWiFiConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to N/A.
        /// </summary>
        public static string G011CannotGet {
            get {
                return ResourceManager.GetString("G011CannotGet", resourceCulture);
            }
        }
    }
}

namespace DeviceApp.Resource {
    public partial class AppResources {
        
        /// <summary>
        ///   Looks up a localized string similar to YD.
        /// </summary>
        public static string YardUnit {
            get {
                return ResourceManager.GetString("YardUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Y-Axis.
        /// </summary>
        public static string YAxis {
            get {
                return ResourceManager.GetString("YAxis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Y-Axis Max Value.
        /// </summary>
        public static string YAxisMaxValue {
            get {
                return ResourceManager.GetString("YAxisMaxValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Y-Axis Min Value.
        /// </summary>
        public static string YAxisMinValue {
            get {
                return ResourceManager.GetString("YAxisMinValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You can get corresponding open source software from us.
        /// </summary>
        public static string YouCanGetCorrespondingOpenSource {
            get {
                return ResourceManager.GetString("YouCanGetCorrespondingOpenSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You can restore the backup at any time.
        /// </summary>
        public static string YouCanRestoreBackupAnytime {
            get {
                return ResourceManager.GetString("YouCanRestoreBackupAnytime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Your device name.
        /// </summary>
        public static string YourDeviceName {
            get {
                return ResourceManager.GetString("YourDeviceName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ZeroCal.
        /// </summary>
        public static string ZeroCal {
            get {
                return ResourceManager.GetString("ZeroCal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zo.
        /// </summary>
        public static string ZoneUnit {
            get {
                return ResourceManager.GetString("ZoneUnit", resourceCulture);
            }
        }
    }
}

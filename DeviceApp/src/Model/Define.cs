/*
 * Fixed names and identifiers shared across the app, including patterns for recognising left and
 * right sensor names.
 */
using Xamarin.Forms;

namespace DeviceApp.Model
{
    public static class Define
    {
        public static readonly string PMS_L_DEVICE_NAME = "PowerSensor_L";
        public static readonly string PMS_R_DEVICE_NAME = "PowerSensor_R";
        /// <summary>
        /// The doubled braces produce a literal {5}, so the pattern is the name followed by five
        /// digits, e.g. PowerSensor_L12345.
        /// </summary>
        public static readonly string PMS_L_DEVICE_NAME_REGULAR_EXP = $"{PMS_L_DEVICE_NAME}[0-9]{{5}}";
        public static readonly string PMS_R_DEVICE_NAME_REGULAR_EXP = $"{PMS_R_DEVICE_NAME}[0-9]{{5}}";
        public static readonly string BUNDLE_ID = "com.example.devicecontrol";
    }
}

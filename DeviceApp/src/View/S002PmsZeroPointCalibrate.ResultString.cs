/*
 * Holds a result string and a message string together in a private type nested in the calibration
 * page, so only that page's own code can use it.
 */
using System.Timers;
using DeviceApp.View.Controls;
using DeviceApp.View.MenuItems;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    public partial class S002PmsZeroPointCalibrate : ControlAppContentPage
    {
        private class ResultString
        {
            public string Result { get; set; }
            public string Message { get; set; }

            /// <summary>
            /// Stores both arguments as given, with no checks, so either may be null; the public
            /// setters let callers replace them later.
            /// </summary>
            public ResultString(string result, string message)
            {
                Result = result;
                Message = message;
            }
        }
    }
}

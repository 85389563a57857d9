/*
 * Reads one air-pressure value from the phone for the shared code, registered with Xamarin.Forms'
 * dependency service. GetPressureAsync registers this object as a sensor listener and returns a
 * task that the first OnSensorChanged completes.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Hardware;
using DeviceApp.Model.BLE.PMS;

[assembly: Xamarin.Forms.Dependency(typeof(DeviceApp.Droid.Altimeter))]

namespace DeviceApp.Droid
{
    public class Altimeter : Java.Lang.Object, IAltimeter, ISensorEventListener
    {
        private TaskCompletionSource<double> reading;

        private static SensorManager Manager => (SensorManager)Application.Context.GetSystemService(Context.SensorService);

        /// <summary>
        /// The phone's pressure sensor's next reading [hPa], or double.MaxValue on a phone without one.
        /// </summary>
        public Task<double> GetPressureAsync()
        {
            var sensor = Manager.GetDefaultSensor(SensorType.Pressure);
            if (sensor == null)
            {
                return Task.FromResult(double.MaxValue);
            }
            // A fresh source for each call; OnSensorChanged completes whichever one this field
            // holds at that moment.
            reading = new TaskCompletionSource<double>();
            Manager.RegisterListener(this, sensor, SensorDelay.Normal);
            return reading.Task;
        }

        public void OnSensorChanged(SensorEvent e)
        {
            // Unregistering on the first event means each call gets a single reading; TrySetResult
            // does nothing if a queued event arrives after the task is done.
            Manager.UnregisterListener(this);
            reading?.TrySetResult(e.Values[0]);
        }

        public void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy)
        {
        }
    }
}

/*
 * A date picker for birth dates that stops the selectable range 16 years before the current date.
 * It sets its initial date and change listener through Init, then recolours the dividers of the
 * platform's month, day and year wheels. Every date change raises PickerDateChanged.
 */
using Android.Content;
using System;
using Android.Widget;
using DeviceApp.Droid.Common;

namespace DeviceApp.Droid
{
    class MyBirthdayPicker : DatePicker, DatePicker.IOnDateChangedListener
    {
        public MyBirthdayPicker(Context context) : base(context)
        {
            DescendantFocusability = Android.Views.DescendantFocusability.BlockDescendants;
            var end = new System.DateTimeOffset(DateTime.Now.AddYears(-16));
            // MaxDate takes milliseconds since the Unix epoch, which the DateTimeOffset conversion
            // supplies.
            MaxDate = end.ToUnixTimeMilliseconds();

            // Passing this registers the picker as its own listener, so OnDateChanged relays each
            // change.
            Init(1900, 1, 1, this);

            // These are platform-internal view ids looked up by name; a wheel that is not found
            // comes back null from FindViewById.
            int monthResId = Resources.GetIdentifier("month", "id", "android");
            int dayResId = Resources.GetIdentifier("day", "id", "android");
            int yearResId = Resources.GetIdentifier("year", "id", "android");

            var month = this.FindViewById(monthResId) as NumberPicker;
            var day = this.FindViewById(dayResId) as NumberPicker;
            var year = this.FindViewById(yearResId) as NumberPicker;

            Utility.ChangeNumberPickerDividerColor(Context, month);
            Utility.ChangeNumberPickerDividerColor(Context, day);
            Utility.ChangeNumberPickerDividerColor(Context, year);
        }

        public event EventHandler<EventArgs> PickerDateChanged;

        public DateTime SelectedDate
        {
            get => DateTime;
            set
            {
                // Assigning the current date again does nothing.
                if (DateTime != value)
                    DateTime = value;
            }
        }
        public void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            PickerDateChanged?.Invoke(this, new EventArgs());
        }
    }
}

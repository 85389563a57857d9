/*
 * Shows a list of strings in a NumberPicker, shortening each entry with a trailing "..." until it
 * measures narrower than 272 dp at a 15 dp text size. Setting ItemsSource copies and shortens the
 * list, then resets the picker's range and displayed values to match it. Each child added through
 * any AddView overload goes through UpdateView, which limits an EditText child to one line at 15
 * dp. Measuring depends on the TextPaint made in the constructor, and SelectedIndex is ignored
 * until ItemsSource has been set.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using DeviceApp.Droid.Common;
using static Android.Widget.NumberPicker;

namespace DeviceApp.Droid
{
    class CustomWidePicker : NumberPicker
    {
        /// <summary>
        /// Maximum item width in dp; ConvertToEllipsizeItems converts it to pixels for the current
        /// density for each entry.
        /// </summary>
        const int defaultWidthPickerValue = 272;
        List<string> items;
        public List<string> ItemsSource
        {
            get { return items; }
            set
            {
                // This compares references, so assigning the same list instance again does
                // nothing, even if its contents have changed.
                if (items != value)
                {
                    items = ConvertToEllipsizeItems(value);
                    // Clears the old values, then sets MaxValue before SetDisplayedValues so the
                    // range matches the array length. An empty list keeps MaxValue at 0 with no
                    // displayed values.
                    this.SetDisplayedValues(null);
                    this.MaxValue = System.Math.Max(0, items.Count - 1);
                    this.MinValue = 0;
                    if (items.Count > 0)
                        this.SetDisplayedValues(items.ToArray());
                }
            }
        }

        /// <summary>
        /// Works on a copy, so the caller's list keeps its full strings while the picker shows the
        /// shortened ones.
        /// </summary>
        private List<string> ConvertToEllipsizeItems(List<string> items)
        {
            List<string> tempItems = new List<string>(items);
            for (int i = 0; i < tempItems.Count; i++)
            {
                tempItems[i] = ConvertToEllipsize(tempItems[i], (int)Utility.ConvertDp2Px(defaultWidthPickerValue, Context));
            }
            
            return tempItems;
        }

        TextPaint textPaint;

        /// <summary>
        /// Null or empty input comes back unchanged. Each pass drops the last four characters and
        /// appends "...", so the string loses one character net per pass. For example, "abcdefgh"
        /// becomes "abcd..." and then "abc...", stopping once the measured width is below maxWidth.
        /// </summary>
        private string ConvertToEllipsize(string input, int maxWidth)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            string result = "...";
            // The test uses >=, so a string exactly maxWidth pixels wide is still shortened.
            while (textPaint.MeasureText(input) >= maxWidth)
            {
                input = input.Substring(0, input.Length - 4) + result;
            }

            return input;
        }

        /// <summary>
        /// Maps directly onto the picker's Value, so the index is limited to the range that
        /// ItemsSource set.
        /// </summary>
        public int SelectedIndex
        {
            get => this.Value;
            set
            {
                if (items != null)
                    this.Value = value;
            }
        }

        public CustomWidePicker(Context context) : base(context)
        {
            // Keeps the picker's inner text field from taking focus.
            DescendantFocusability = Android.Views.DescendantFocusability.BlockDescendants;
            Utility.ChangeNumberPickerDividerColor(this.Context, this);

            // Uses the same 15 dp size that UpdateView gives the text field, so measured widths
            // match the shown text.
            textPaint = new TextPaint() { TextSize = Utility.ConvertDp2Px(15, context) };

            this.ValueChanged += OnValueChanged;
        }

        public override void AddView(Android.Views.View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, index, @params);
            UpdateView(child);
        }
        public override void AddView(Android.Views.View child, int index)
        {
            base.AddView(child, index);
            UpdateView(child);
        }
        public override void AddView(Android.Views.View child, int width, int height)
        {
            base.AddView(child, width, height);
            UpdateView(child);
        }
        public override void AddView(Android.Views.View child, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, @params);
            UpdateView(child);
        }
        public override void AddView(Android.Views.View child)
        {
            base.AddView(child);
            UpdateView(child);
        }

        /// <summary>
        /// Only EditText children are changed. The size is converted to pixels and passed with the
        /// Px unit so it is not scaled a second time.
        /// </summary>
        private void UpdateView(Android.Views.View child)
        {
            if (child is EditText)
            {
                EditText edt = child as EditText;
                edt.SetSingleLine(true);
                edt.SetLines(1);
                edt.SetTextSize(Android.Util.ComplexUnitType.Px, (int)Utility.ConvertDp2Px(15, Context));
            }
        }

        private void OnValueChanged(object sender, ValueChangeEventArgs e)
        {
            // Writes the new value back through SelectedIndex, which sets Value to the value it
            // already holds.
            this.SelectedIndex = e.NewVal;
        }
    }
}

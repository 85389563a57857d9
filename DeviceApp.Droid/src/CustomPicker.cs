/*
 * Wraps NumberPicker so it shows a list of strings, with selection by index from 0. Every child
 * view added to it passes through UpdateView, which makes the picker's text field single-line with
 * a 15 dp font. Focus on descendants is blocked.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using DeviceApp.Droid.Common;
using Android.App;
using System.Collections.Generic;
using System.Linq;

using NumberPicker = Android.Widget.NumberPicker;

namespace DeviceApp.Droid
{
    internal class CustomPicker : NumberPicker
    {
        private List<string> items;
        public List<string> ItemsSource
        {
            get => items;
            set
            {
                // The displayed values are cleared before the range changes. An empty list keeps
                // MaxValue at 0 with no displayed values.
                if (items != value)
                {
                    items = value;

                    // NumberPicker requires the displayed values to cover MinValue to MaxValue.
                    // Clearing them first keeps an old, shorter array from clashing with the new
                    // range. Five items, for example, give MinValue 0, MaxValue 4 and five labels.
                    SetDisplayedValues(null);
                    MinValue = 0;
                    MaxValue = System.Math.Max(0, items.Count - 1);
                    if (items.Count > 0)
                        SetDisplayedValues(items.ToArray());
                }
            }
        }

        public int SelectedIndex
        {
            get => Value;
            set
            {
                // A value set before any ItemsSource is ignored.
                if (items != null)
                {
                    Value = value;
                }
            }
        }


        private TextPaint textPaint;

        public CustomPicker(Android.Content.Context context) : base(context)
        {

            // Blocking descendant focus keeps the inner text field from being focused for typing.
            DescendantFocusability = DescendantFocusability.BlockDescendants; 
            Utility.ChangeNumberPickerDividerColor(Context, this);

            textPaint = new TextPaint()
            {
                TextSize = Utility.ConvertDp2Px(15, context)
            };
            ValueChanged += OnValueChanged; 
        }

        /// <summary>
        /// All five AddView overloads route through UpdateView, so the text field is styled
        /// whichever overload adds it.
        /// </summary>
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

        private void UpdateView(Android.Views.View child)
        {
            if (child is EditText)
            {
                var input = child as EditText;
                input.SetSingleLine(true);
                input.SetLines(1);

                input.SetTextSize(Android.Util.ComplexUnitType.Px, (int)Utility.ConvertDp2Px(15, Context));
            }
        }

        void OnValueChanged(object sender, ValueChangeEventArgs e)
        {
            SelectedIndex = e.NewVal;
        }


    }
}

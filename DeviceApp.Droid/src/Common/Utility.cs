/*
 * Android helpers for the platform code: reflective reads and writes of values that a wrapper or
 * NumberPicker doesn't expose, dp-to-pixel conversion from display density, mapping of the label
 * font-style enum to sans-serif typefaces, and a routine that narrows, then shrinks, text until it
 * fits a width. AdjustText measures on its own Paint copy in sPaint, which leaves the caller's
 * paint unchanged.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using DeviceApp.View.Controls;
using Java.Lang.Reflect;
using Xamarin.Forms.Internals;
using static DeviceApp.View.Controls.CustomLabel;

namespace DeviceApp.Droid.Common
{
    public static class Utility
    {
        /// <summary>
        /// Scratch paint for AdjustText, rebuilt from the caller's paint on each call with
        /// non-empty text.
        /// </summary>
        private static Paint sPaint;

        /// <summary>
        /// Reads a property named Instance on the object's runtime type by reflection; the result
        /// is null when that property is missing or its value is not a T.
        /// </summary>
        public static T Cast<T>(this Java.Lang.Object obj) where T : class
        {
            var propInfo = obj.GetType().GetProperty("Instance");
            return propInfo == null ? null : propInfo.GetValue(obj, null) as T;
        }

        /// <summary>
        /// Multiplies by the display density, e.g. 1 dp at density 2.0 gives 2 px.
        /// </summary>
        public static double ConvertDp2Px(double dp, Android.Content.Context context)
        {
            DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
            return dp * ((float)displayMetrics.Density);
        }

        public static float ConvertDp2Px(float dp, Android.Content.Context context)
        {
            DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
            return dp * displayMetrics.Density;
        }

        /// <summary>
        /// Light and Medium use named sans-serif variants, and any unmatched value falls back to
        /// normal sans-serif.
        /// </summary>
        public static Android.Graphics.Typeface ToTypeface(this FONT_STYLE fontStyle)
        {
            switch(fontStyle)
            {
                case FONT_STYLE.Regular:
                    return Android.Graphics.Typeface.Create(Android.Graphics.Typeface.SansSerif, Android.Graphics.TypefaceStyle.Normal);
                case FONT_STYLE.Light:
                    return Android.Graphics.Typeface.Create("sans-serif-light", Android.Graphics.TypefaceStyle.Normal);
                case FONT_STYLE.Medium:
                    return Android.Graphics.Typeface.Create("sans-serif-medium", Android.Graphics.TypefaceStyle.Normal);
                case FONT_STYLE.Bold:
                    return Android.Graphics.Typeface.Create(Android.Graphics.Typeface.SansSerif, Android.Graphics.TypefaceStyle.Bold);
            }
            return Android.Graphics.Typeface.Create(Android.Graphics.Typeface.SansSerif, Android.Graphics.TypefaceStyle.Normal);
        }

        /// <summary>
        /// Finds NumberPicker's private selection-divider field by reflection and puts a solid
        /// drawable in the blue colour resource on target in its place; if no field matches,
        /// nothing changes.
        /// </summary>
        public static void ChangeNumberPickerDividerColor(Android.Content.Context context, NumberPicker target)
        {
            System.Type numberPickerClass = (System.Type)(typeof(NumberPicker));
            Java.Lang.Class ownerClass = Java.Lang.Class.FromType(numberPickerClass);
            Field[] pickerFields = ownerClass.GetDeclaredFields();
            foreach (Field pf in pickerFields)
            {
                if (pf.Name == "mSelectionDivider") {
                    pf.Accessible = true;
                    Android.Graphics.Color flagColor = new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(context, Resource.Color.blue));
                    ColorDrawable colorDrawable = new ColorDrawable(flagColor);
                    pf.Set(target, colorDrawable);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the scale and size at which text fits maxWidth, or null once the size would drop
        /// below 60% of orgTextSize; empty text gives scale 1 at the original size.
        /// </summary>
        public static AdjustTextScale AdjustText(string text, int maxWidth, Paint orgPaint, float orgTextSize) {
            if (string.IsNullOrEmpty(text)) {
                return new AdjustTextScale(1.0f, orgTextSize);
            }
            if (sPaint == null) {
                sPaint = new Paint();
            }
            sPaint = new Paint();
            sPaint.Set(orgPaint);
            sPaint.TextSize = orgTextSize;
            sPaint.TextScaleX = 1.0f;

            var scaleX = sPaint.TextScaleX;
            var fontSize = sPaint.TextSize;
            var minFontSize = orgTextSize * 0.6f;

            // The first overflow sets the scale to maxWidth/width, later ones step it down by
            // 0.04, and at the 0.6 floor the size drops by 1 per pass instead. Example: width 200
            // against 150 gives 0.75, then 0.71, 0.67 and 0.63, then 0.6 with a shrinking size.
            while (true) {
                var width = sPaint.MeasureText(text);
                if (width <= maxWidth) {
                    return new AdjustTextScale(scaleX, fontSize);
                }
                // The added 0.04 cancels the step below, so the first adjustment lands exactly on
                // the ratio.
                if (scaleX == 1.0f) {
                    scaleX = maxWidth / width;
                    scaleX += 0.04f;
                }
                scaleX -= 0.04f;
                if (scaleX < 0.6f) {
                    scaleX = 0.6f;
                    if (fontSize < minFontSize) {
                        return null;
                    } else {
                        fontSize -= 1.0f;
                    }
                }
                sPaint.TextSize = System.Math.Max(fontSize, 0.4f); // 最小に丸める
                sPaint.TextScaleX = System.Math.Max(scaleX, 0.6f); // 最小に丸める
            }
        }

        public class AdjustTextScale
        {
            public readonly float ScaleX;
            public readonly float FontSize;
            public AdjustTextScale(float scaleX, float fontSize) {
                ScaleX = scaleX;
                FontSize = fontSize;
            }
        }
    }
}

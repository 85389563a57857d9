/*
 * Tints the progress fill of every CustomProgressBar with one fixed RGB colour and stretches the
 * bar vertically; nothing is read from the Forms element.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using static Android.Widget.RatingBar;
using Android.Util;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(DeviceApp.View.Controls.CustomProgressBar), typeof(DeviceApp.Droid.Renderer.CustomProgressBarRenderer))]
namespace DeviceApp.Droid.Renderer
{
    /// <summary>
    /// Custom progress bar renderer.
    /// </summary>
    class CustomProgressBarRenderer : ProgressBarRenderer
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="context">context</param>
        public CustomProgressBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ProgressBar> e)
        {
            // Both settings are reapplied on every element change; no null check guards Control.
            base.OnElementChanged(e);

            // ValueOf yields a single colour for all view states, so enabled and disabled bars
            // share the tint.
            Control.ProgressTintList = ColorStateList.ValueOf(Color.FromRgb(200, 76, 112).ToAndroid());
            // Doubles the bar's height visually without changing its layout size.
            Control.ScaleY = 2.0f;
        }
    }
}

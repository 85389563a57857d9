/*
 * Restyles the native button behind CustomButton. Its text color becomes a two-state list that is
 * dimmed when disabled, and the default shadow, padding, all-caps text, background and press
 * animation are all replaced. Styling happens only when both a native control and a new element
 * exist.
 */
using Android.Content;
using Android.Graphics;
using DeviceApp.View.Controls;
using DeviceApp.Droid.Common;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using ViewGroup = Android.Views.ViewGroup;

[assembly: ExportRenderer(typeof(DeviceApp.View.Controls.CustomButton), typeof(DeviceApp.Droid.CustomButtonRenderer))]
namespace DeviceApp.Droid
{


    public class CustomButtonRenderer : ButtonRenderer
    {
        public CustomButtonRenderer(Context context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (Control != null && e.NewElement != null)
            {
                CustomButton btn = e.NewElement as CustomButton;
                Android.Graphics.Color textColor = btn.CustomTextColor.ToAndroid();
                // Alpha 77 of 255 is about 30% opacity. White text, for example, becomes Argb(77,
                // 255, 255, 255) when disabled.
                Android.Graphics.Color halfTextColor = Android.Graphics.Color.Argb(77, textColor.R, textColor.G, textColor.B);
                // ColorStateList uses the first matching entry, so the not-enabled spec is listed
                // first.
                int[][] states =
                {
                    new int[] { -Android.Resource.Attribute.StateEnabled },
                    new int[] {  Android.Resource.Attribute.StateEnabled }
                };
                int[] colors =
                {
                    halfTextColor,
                    textColor
                };
                Android.Content.Res.ColorStateList textColorList = new Android.Content.Res.ColorStateList(states, colors);
                Control.SetTextColor(textColorList);

                /// ボタンのシャドウ消す
                Control.Elevation = 0;
                /// ボタンの内側パディング消す
                Control.SetPadding(0, 0, 0, 0);
                /// 全部大文字を無効に
                Control.SetAllCaps(false);
                Control.Background = Context.GetDrawable(Resource.Drawable.base_button_selector);
                // An empty StateListAnimator removes the default elevation change on press.
                Control.StateListAnimator = new Android.Animation.StateListAnimator();

                // FontSize is treated as dp and converted to pixels, so the size is set in px
                // units.
                Control.SetTextSize(Android.Util.ComplexUnitType.Px, Utility.ConvertDp2Px(btn.FontSize, Context));
            }
        }


    }
}

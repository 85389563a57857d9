/*
 * Strips the native Entry's underline and suggestions, centres its text with no vertical padding,
 * and picks a plain or password input type from the element's IsPassword value.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DeviceApp.View.Controls.CustomEntry), typeof(DeviceApp.Droid.Renderer.CustomEntryRenderer))]
namespace DeviceApp.Droid.Renderer
{
    public class CustomEntryRenderer : EntryRenderer
    {
        // コンストラクタ
        public CustomEntryRenderer(Context c) : base(c)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Control can be missing, and NewElement is null when the renderer detaches from its
            // element; styling is skipped in both cases.
            if (Control != null && e.NewElement != null)
            {
                //アンダーラインの無効化
                var gd = new GradientDrawable();
                // A transparent background removes the Entry's underline.
                gd.SetColor((int)Android.Graphics.Color.Transparent);
                Control.SetBackground(gd);

                //改行の禁止、単一行
                Control.SetRawInputType(InputTypes.TextFlagNoSuggestions);
                Control.Gravity = Android.Views.GravityFlags.Center;
                Control.SetPadding(Control.PaddingLeft, 0, Control.PaddingRight, 0); //上下 くっつけたいとき

                // IsPassword is read only here, so changing it later does not switch the input
                // type until the element changes again.
                if (e.NewElement.IsPassword == true)
                {
                    // パスワード入力
                    Control.SetRawInputType(InputTypes.ClassText | InputTypes.TextVariationPassword | InputTypes.TextFlagNoSuggestions);
                }
                else
                {
                    // 通常入力
                    Control.SetRawInputType(InputTypes.ClassText | InputTypes.TextFlagNoSuggestions);
                }
            }
        }
    }
}

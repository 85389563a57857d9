/*
 * Renderer exported for every Xamarin.Forms Label on Android. It removes the native TextView's
 * padding and font padding, and loads a typeface directly from the app assets when FontFamily
 * names an .otf or .ttf file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Android.Content;
using DeviceApp.Droid;
using Java.Util;
using Android.App;

[assembly: ExportRenderer(typeof(Label), typeof(L001LabelRenderer))]
namespace DeviceApp.Droid
{
    public class L001LabelRenderer : LabelRenderer
    {
        public L001LabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.SetPadding(0, 0, 0, 0);
                Control.SetIncludeFontPadding(false);

                var fontFamily = e.NewElement?.FontFamily?.ToLower();
                if (fontFamily != null)
                {
                    // The ToLower above makes this suffix check case-insensitive, but the asset is
                    // opened with the original-case name.
                    if (fontFamily.EndsWith(".otf") || fontFamily.EndsWith(".ttf"))
                    {
                        Control.Typeface = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, e.NewElement.FontFamily);
                    }
                }
            }
        }
    }
}

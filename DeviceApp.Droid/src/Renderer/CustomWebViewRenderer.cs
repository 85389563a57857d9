/*
 * Platform renderer for CustomWebView. It extends the stock Forms web view renderer by enabling
 * JavaScript and letting pages lay out to a wide viewport, shown zoomed out to the screen width.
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

[assembly: ExportRenderer(typeof(DeviceApp.View.Controls.CustomWebView), typeof(DeviceApp.Droid.Renderer.CustomWebViewRenderer))]
namespace DeviceApp.Droid.Renderer
{
    /// <summary>
    /// Custom web view renderer.
    /// </summary>
    public class CustomWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="context">context</param>
        public CustomWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            // These settings are applied on each element change, after the base renderer has set
            // up the native WebView.
            Control.Settings.JavaScriptEnabled = true;
            Control.Settings.LoadWithOverviewMode = true;
            // Together with LoadWithOverviewMode, this makes the WebView honour the page's
            // viewport and open zoomed out so the full width fits.
            Control.Settings.UseWideViewPort = true;
        }
    }
}

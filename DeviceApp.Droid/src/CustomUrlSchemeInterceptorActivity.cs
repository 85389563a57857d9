/*
 * Receives browser redirects that return to the app through the schemes and paths in its intent
 * filter. It passes the returned URI to the sign-in flow it belongs to, then brings MainActivity
 * back to the front and closes itself. The URI fragment chooses the route: the app's own browser
 * sign-in, or the pending Xamarin.Auth authenticator. Because NoHistory is set and Finish is
 * called at the end, the activity never stays in the back stack.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using DeviceApp.Common;
using DeviceApp.Model.SyvoTor;
using Xamarin.Auth;
using Xamarin.Forms;

namespace DeviceApp.Droid
{
    // 外部アプリから戻ってくる際に通るアクティビティ
    [Activity(Label = "CustomUrlSchemeInterceptorActivity",
        NoHistory = true,
        LaunchMode = LaunchMode.SingleTop,
        ConfigurationChanges = ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.Portrait,
        ResizeableActivity = false)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataSchemes = new[] {
            "com.googleusercontent.apps.YOUR-GOOGLE-CLIENT-ID",
            "fb0000000000000001",
            "fbYOUR_FACEBOOK_APP_ID_2",
            "cys-control",
            "sample-control",
            "galtavel-control" },
        DataPaths = new[] {
            "/oauth2redirect",
            "//authorize" })]
    public class CustomUrlSchemeInterceptorActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The redirect URI arrives as the intent data. Its query and fragment are decoded into
            // key/value dictionaries so the state check below can read them.
            var uri = new Uri(Intent.Data.ToString());
            var queryDic = QueryString.FormDecode(uri.Query);
            var fragmentDic = QueryString.FormDecode(uri.Fragment);

            // A fragment "state" equal to SyvoTorAccessor.State marks the return from the
            // app's own browser sign-in. Every other redirect goes to the current Xamarin.Auth
            // authenticator, if one is pending (C004's sign-up and forgotten-password pages
            // return with none).
            if (fragmentDic.ContainsKey("state") && fragmentDic["state"].Equals(SyvoTorAccessor.State))
            {
                var account = App.GetSyvoTorAccessor().ReceivedLoginResultFromBrowserAsync(uri);
            }
            else
            {
                ((Xamarin.Auth.WebAuthenticator)AuthenticationState.Authenticator)?.OnPageLoading(uri);
            }

            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop with SingleTop reuses the running MainActivity and drops anything stacked
            // above it, rather than creating a second instance.
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);

            this.StartActivity(intent);

            CustomTabsConfiguration.CustomTabsClosingMessage = null;

            Finish();
        }
    }
}

// The phone's browser, where the app opens a page outside itself (INativeNavigateService.
// ShowWebPageWithExternalBrowzer). The cloud's sign-in page (account/authorize) is not rebuilt: the
// browser asks for what the user types into it, "E-MAIL PASSWORD", as a prompt on the screen (Cancel
// closes the browser), loads the page with them (login_hint, password), and hands the redirect that
// the service answers with to the app, as 003's CustomUrlSchemeInterceptorActivity does.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DeviceApp;
using DeviceApp.Common;
using DeviceApp.Model.SyvoTor;
using Xamarin.Forms;
using PromptArguments = Xamarin.Forms.Internals.PromptArguments;

namespace PhoneHost
{
    public static class Browser
    {
        static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public static void Open(string url)
        {
            Console.WriteLine("(the phone's browser opens " + url + ")");
            if (url.StartsWith(SyvoTorAccessor.CYCLO_SPHERE_URI + SyvoTorAccessor.CYCLO_SPHERE_APPROVED_ACCOUNT))
                _ = SignInAsync(url);
        }

        static async Task SignInAsync(string url)
        {
            var form = new PromptArguments("Sign in (browser)", url, "Sign in", "Cancel", "e-mail password");
            MessagingCenter.Send(Application.Current.MainPage, Page.PromptSignalName, form);
            var typed = await form.Result.Task;
            if (typed == null)
                return;
            var words = typed.Trim().Split(' ', 2);
            using (var page = await Http.GetAsync(url + "&login_hint=" + Uri.EscapeDataString(words[0])
                + "&password=" + Uri.EscapeDataString(words.Length > 1 ? words[1] : "")))
                if (page.Headers.Location is Uri redirect && !redirect.Scheme.StartsWith("http"))
                    Redirected(redirect);
        }

        /// <summary>What CustomUrlSchemeInterceptorActivity does with the redirect of the cloud's sign-in.</summary>
        static void Redirected(Uri uri)
        {
            var fragment = QueryString.FormDecode(uri.Fragment);
            if (fragment.ContainsKey("state") && fragment["state"].Equals(SyvoTorAccessor.State))
                _ = App.GetSyvoTorAccessor().ReceivedLoginResultFromBrowserAsync(uri);
        }
    }
}

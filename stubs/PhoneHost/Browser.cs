// The phone's browser, where the app opens a page outside itself (INativeNavigateService.
// ShowWebPageWithExternalBrowzer), and where Xamarin.Auth's sign-in page of the other services
// opens (SignIn). The cloud's sign-in page (account/authorize) is not rebuilt: the
// browser asks for what the user types into it, "E-MAIL PASSWORD", as a prompt on the screen (Cancel
// closes the browser), loads the page with them (login_hint, password), and hands the redirect that
// the service answers with to the app through DeviceApp.Droid's CustomUrlSchemeInterceptorActivity (AndroidPart.Open).
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Auth;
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

        /// <summary>
        /// The phone's browser sign-in of the other services, not rebuilt: the replacement's authorize page answers at once
        /// with the redirect a signed-in user gets, whose Location goes to the authenticator as DeviceApp.Droid's redirect activity hands it.
        /// </summary>
        public static async void SignIn(Authenticator authenticator)
        {
            var oauth = (OAuth2Authenticator)authenticator;
            try
            {
                var location = (await Http.GetAsync($"{oauth.AuthorizeUrl}?client_id={Uri.EscapeDataString(oauth.ClientId)}&redirect_uri={Uri.EscapeDataString(oauth.RedirectUrl.AbsoluteUri)}"
                    + $"&response_type={(oauth.AccessTokenUrl == null ? "token" : "code")}&scope={Uri.EscapeDataString(oauth.Scope ?? "")}")).Headers.Location;
                if (location == null)
                    oauth.OnError("The sign-in page did not redirect.");
                else
                    oauth.OnPageLoading(location);
            }
            catch (HttpRequestException e) { oauth.OnError(e.Message); }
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
                    await AndroidPart.Open(redirect.AbsoluteUri);
        }
    }
}

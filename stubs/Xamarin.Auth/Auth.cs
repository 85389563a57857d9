// Stand-in for the Xamarin.Auth package, which NuGet does not serve here: only the members this app calls.
// The sign-in pages are not rebuilt: OAuthLoginPresenter.Login hands the authenticator to a hook that
// the host sets. The host completes it by passing the provider's redirect to OnPageLoading (as the
// Android redirect activity does), after which OAuth2Authenticator takes the token from the redirect
// or from its token endpoint; a page that fails goes to OnError.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Auth
{
    public delegate Task<string> GetUsernameAsyncFunc(IDictionary<string, string> accountProperties);

    public class Account
    {
        public Account(IDictionary<string, string> properties = null)
        {
            Properties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
        }

        public Dictionary<string, string> Properties { get; }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account) { Account = account; }

        /// <summary>False when the user cancelled.</summary>
        public bool IsAuthenticated => Account != null;
        public Account Account { get; }
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message) { Message = message; }

        public string Message { get; }
    }

    public abstract class Authenticator
    {
        public bool AllowCancel { get; set; } = true;

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;
        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        public void OnSucceeded(Account account) => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        public void OnError(string message) => Error?.Invoke(this, new AuthenticatorErrorEventArgs(message));
    }

    public abstract class WebAuthenticator : Authenticator
    {
        /// <summary>A page of the sign-in is loading (on Android: the redirect came back to the app).</summary>
        public virtual void OnPageLoading(Uri url) { }
    }

    public abstract class WebRedirectAuthenticator : WebAuthenticator
    {
        protected WebRedirectAuthenticator(Uri redirectUrl) { RedirectUrl = redirectUrl; }

        public Uri RedirectUrl { get; }

        /// <summary>When the page is the redirect: reports an "error" it carries, or hands its query and fragment on.</summary>
        public override void OnPageLoading(Uri url)
        {
            if (url == null || !IsRedirect(url)) return;
            var query = WebEx.FormDecode(url.Query);
            var fragment = WebEx.FormDecode(url.Fragment);
            var error = new[] { fragment, query }.FirstOrDefault(d => d.ContainsKey("error"));
            if (error != null)
                OnError(error.TryGetValue("error_description", out var description) ? description : error["error"]);
            else
                OnRedirectPageLoaded(url, query, fragment);
        }

        bool IsRedirect(Uri url) =>
            string.Equals(url.Scheme, RedirectUrl.Scheme, StringComparison.OrdinalIgnoreCase)
            && string.Equals(url.Host, RedirectUrl.Host, StringComparison.OrdinalIgnoreCase)
            && url.AbsolutePath.TrimEnd('/') == RedirectUrl.AbsolutePath.TrimEnd('/');

        protected abstract void OnRedirectPageLoaded(Uri url, IDictionary<string, string> query, IDictionary<string, string> fragment);
    }

    public class OAuth2Authenticator : WebRedirectAuthenticator
    {
        static readonly HttpClient Http = new HttpClient();

        /// <summary>Implicit flow: the redirect's fragment carries the access token.</summary>
        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl, GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI = false)
            : this(clientId, null, scope, authorizeUrl, redirectUrl, null, getUsernameAsync, isUsingNativeUI) { }

        /// <summary>Code flow: the redirect's query carries a code, exchanged at <paramref name="accessTokenUrl"/>.</summary>
        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl, Uri accessTokenUrl, GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI = false)
            : base(redirectUrl)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            Scope = scope;
            AuthorizeUrl = authorizeUrl;
            AccessTokenUrl = accessTokenUrl;
            // getUsernameAsync: every caller passes null; the account has no user name here.
        }

        public string ClientId { get; }
        public string ClientSecret { get; }
        public string Scope { get; }
        public Uri AuthorizeUrl { get; }
        public Uri AccessTokenUrl { get; }

        protected override void OnRedirectPageLoaded(Uri url, IDictionary<string, string> query, IDictionary<string, string> fragment)
        {
            if (fragment.ContainsKey("access_token"))
                OnSucceeded(new Account(fragment));
            else if (query.TryGetValue("code", out var code) && AccessTokenUrl != null)
                _ = RequestAccessTokenAsync(code);
            else
                OnError("The redirect carried neither an access token nor a code.");
        }

        /// <summary>Exchanges the code at the token endpoint and completes with what it returns.</summary>
        async Task RequestAccessTokenAsync(string code)
        {
            IDictionary<string, string> reply;
            try
            {
                var form = new Dictionary<string, string>
                {
                    ["grant_type"] = "authorization_code",
                    ["code"] = code,
                    ["redirect_uri"] = RedirectUrl.AbsoluteUri,
                    ["client_id"] = ClientId,
                };
                if (ClientSecret != null) form["client_secret"] = ClientSecret;
                using (var response = await Http.PostAsync(AccessTokenUrl, new FormUrlEncodedContent(form)))
                    reply = ParseTokenReply(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                OnError(e.Message);
                return;
            }
            if (reply.ContainsKey("access_token"))
                OnSucceeded(new Account(reply));
            else
                OnError(reply.TryGetValue("error_description", out var d) ? d : reply.TryGetValue("error", out var e) ? e : "The token endpoint returned no access token.");
        }

        /// <summary>A JSON object's top-level strings, numbers and booleans; or a form-encoded reply.</summary>
        static IDictionary<string, string> ParseTokenReply(string body)
        {
            body = (body ?? "").Trim();
            if (!body.StartsWith("{")) return WebEx.FormDecode(body);
            var result = new Dictionary<string, string>();
            using (var reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(body), XmlDictionaryReaderQuotas.Max))
            {
                foreach (var member in XElement.Load(reader).Elements())
                {
                    var type = (string)member.Attribute("type");
                    if (type == "string" || type == "number" || type == "boolean")
                        result[(string)member.Attribute("item") ?? member.Name.LocalName] = member.Value;
                }
            }
            return result;
        }
    }

    internal static class WebEx
    {
        /// <summary>Decodes "a=1&amp;b=2" (a leading '?' or '#' is dropped) with URL-unescaped keys and
        /// values; '+' stays as is.</summary>
        public static IDictionary<string, string> FormDecode(string encodedString)
        {
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(encodedString)) return result;
            if (encodedString[0] == '?' || encodedString[0] == '#') encodedString = encodedString.Substring(1);
            foreach (var pair in encodedString.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                result[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return result;
        }
    }
}

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        /// <summary>Set by the host: shows the sign-in for the authenticator. Without it, Login reports an error.</summary>
        public static Action<Authenticator> PlatformLogin { get; set; }

        public void Login(Authenticator authenticator)
        {
            if (authenticator == null) throw new ArgumentNullException(nameof(authenticator));
            var login = PlatformLogin;
            if (login != null) login(authenticator);
            else authenticator.OnError("No sign-in page is available here.");
        }
    }
}

using System;
using DeviceApp.Common;
using Xunit;

namespace DeviceApp.Tests
{
    public class ModelGapsTests
    {
        /// <summary>
        /// The cloud's browser sign-in returns to the app with the tokens in the fragment (and
        /// unused values in the query); SyvoTorAccessor.ReceivedLoginResultFromBrowserAsync decodes
        /// both with QueryString.FormDecode and needs access_token and id_token.
        /// </summary>
        [Fact]
        public void BrowserSignInRedirectGivesTokensFromFragment()
        {
            var redirect = new Uri("sample-control://com.example.devicecontrol?next=%2Fhome"
                + "#access_token=ab%2Bc%2F&id_token=h.p.s&expires_in=3600&scope=openid+resources&state=SyvoTorLogin");

            var accountInfo = QueryString.FormDecode(redirect.Fragment);
            Assert.Equal("ab+c/", accountInfo["access_token"]);
            Assert.Equal("h.p.s", accountInfo["id_token"]);
            Assert.Equal("3600", accountInfo["expires_in"]);
            Assert.Equal("openid resources", accountInfo["scope"]);
            Assert.Equal("SyvoTorLogin", accountInfo["state"]);
            Assert.Equal("/home", QueryString.FormDecode(redirect.Query)["next"]);

            // A redirect without a fragment (a cancelled sign-in) gives no tokens.
            Assert.Empty(QueryString.FormDecode(new Uri("sample-control://com.example.devicecontrol").Fragment));
        }
    }
}

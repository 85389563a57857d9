/*
 * Holds only public string fields that a caller fills in; with no constructor, each starts null.
 */
namespace DeviceApp.Model.SyvoTor.JSON
{
    public class OAuthJson
    {
        public string client_secret;
        public string grant_type;

        // Access Token API
        public string api;
        public string code;
        public string id_token;
        public string refresh_token;
    }
}

// The stand-in cycle computer's own sign-in to the cloud service (the unit has its own network): the app
// uploads a login file (<login><type/><token/></login>) and sends the SyvoTorLogin request. The unit
// exchanges the token at the cloud's token endpoint as the app's SyvoTorAccessor does for that account
// type (0: "e-mail/password", 1: an OpenID id_token, 2: a Facebook token), reads the rider's nickname
// from the cloud's users resource, and from then on reports itself signed in (Status) under that
// nickname (SyvoTorNickName); SyvoTorLogout signs it out. The host points the two addresses at its servers.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace Plugin.BLE.StandIn
{
    public partial class CycleComputerStandIn
    {
        static readonly Guid SyvoTorLogin = Setting(0xab0a), SyvoTorLogout = Setting(0xab11), SyvoTorNickName = Setting(0xab12);
        // FILE_TYPE.CYCLO_SPHERE_LOGIN_FILE; the ERROR_CODE values of a refused sign-in and an unreachable cloud.
        const int LoginFileType = 6;
        const byte UnknownError = 0;
        static readonly HttpClient Http = new HttpClient();

        /// <summary>The cloud's token endpoint (account/token/CLIENT) and its users resource.</summary>
        public static string CloudTokenUrl { get; set; }
        public static string CloudUsersUrl { get; set; }

        /// <summary>The nickname of the rider the unit is signed in as; null while signed out.</summary>
        public string SignedInAs { get; private set; }

        byte LoginStatusBits => (byte)(SignedInAs != null ? 2 << 5 : 1 << 5);

        async Task AnswerSignInAsync(UnitCharacteristic c)
        {
            byte result;
            try { result = await SignInAsync(); }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException) { result = ConnectionFailed; }
            Save();
            await c.NotifyAsync(new[] { result });
        }

        async Task<byte> SignInAsync()
        {
            var file = files.Values.Where(f => f.Type == LoginFileType).OrderByDescending(f => f.Date).Select(f => f.Content).FirstOrDefault();
            if (file == null) return FileNotFound;
            var login = XDocument.Load(new MemoryStream(file)).Root;
            var (type, token) = ((int)login.Element("type"), (string)login.Element("token"));
            var slash = token.IndexOf('/');
            var (api, idToken) = type == 0 ? ("syvotor", Jwt("{\"email\":" + Quote(token.Substring(0, Math.Max(slash, 0))) + ",\"password\":" + Quote(token.Substring(slash + 1)) + "}"))
                : type == 2 ? ("facebook", Jwt("{\"token\":" + Quote(token) + "}")) : ("google", token);
            var grant = "{\"grant_type\":\"password\",\"api\":\"" + api + "\",\"id_token\":" + Quote(idToken) + "}";
            string access;
            using (var reply = await Http.PostAsync(CloudTokenUrl, new StringContent(grant, Encoding.UTF8, "application/json")))
                access = reply.IsSuccessStatusCode ? Member(await reply.Content.ReadAsByteArrayAsync(), "access_token") : null;
            if (access == null) return UnknownError;
            var users = new HttpRequestMessage(HttpMethod.Get, CloudUsersUrl);
            users.Headers.Authorization = new AuthenticationHeaderValue("Bearer", access);
            using (var reply = await Http.SendAsync(users))
                SignedInAs = Member(await reply.EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync(), "nickname") ?? "";
            return NoError;
        }

        static string Quote(string text) => "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        static string Jwt(string payload) => string.Join(".", new[] { "{\"alg\":\"none\"}", payload }.Select(p => Convert.ToBase64String(Encoding.UTF8.GetBytes(p)).TrimEnd('='))) + ".";

        /// <summary>A top-level string member of a JSON object, or null.</summary>
        static string Member(byte[] json, string name)
        {
            using (var reader = JsonReaderWriterFactory.CreateJsonReader(json, XmlDictionaryReaderQuotas.Max))
                return (string)XElement.Load(reader).Elements(name).FirstOrDefault(e => (string)e.Attribute("type") == "string");
        }
    }
}

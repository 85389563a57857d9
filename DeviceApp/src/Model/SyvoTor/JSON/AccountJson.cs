using CacheDataProvider.Table;

namespace DeviceApp.Model.SyvoTor.JSON
{
    // NOTE:That the field name in the JSON and the class variables match (for mapping difficulties)
    public class AccountJson
    {
        /// <summary>
        /// Field names must match the JSON keys exactly, because there are no JsonProperty
        /// attributes.
        /// </summary>
        public string access_token;
        public string code;
        public string document_version;
        public int expires_in;
        public string id_token;
        public string internal_ip;
        public string message;
        public bool mobile_mode;
        public string refresh_token;
        public string state;
        public int status;
        public string token_type;

        // My Own Extensions
        public string userId;
        /// <summary>
        /// Holds the user's password as plain text in memory, and it is copied along with the other
        /// fields.
        /// </summary>
        public string userPass;
        public string nickName;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountJson"/> class.
        /// </summary>
        public AccountJson()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountJson"/> class.
        /// </summary>
        /// <param name="json">The json.</param>
        public AccountJson(AccountJson json)
        {
            // Shallow copy of every field. A field added to the class must also be added here, or
            // copies lose it. Json must not be null.
            access_token = json.access_token;
            code = json.code;
            document_version = json.document_version;
            expires_in = json.expires_in;
            id_token = json.id_token;
            internal_ip = json.internal_ip;
            message = json.message;
            mobile_mode = json.mobile_mode;
            refresh_token = json.refresh_token;
            state = json.state;
            status = json.status;
            token_type = json.token_type;
            userId = json.userId;
            userPass = json.userPass;
            nickName = json.nickName;
        }
    }
}

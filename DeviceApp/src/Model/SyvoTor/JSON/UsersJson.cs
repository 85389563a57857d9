using CacheDataProvider;
using CacheDataProvider.Table;

namespace DeviceApp.Model.SyvoTor.JSON
{
    // NOTE:That the field name in the JSON and the class variables match (for mapping difficulties)
    public class UsersJson
    {
        /// <summary>
        /// The format of the birthday method expects
        /// </summary>
        public const string BIRTHDAY_FORMAT = "yyyy-MM-dd";

        /// <summary>
        /// Expected to be in BIRTHDAY_FORMAT ("yyyy-MM-dd"), for example "1990-04-01". Nothing here
        /// checks the format.
        /// </summary>
        public string birthday;
        /// <summary>
        /// Nullable, so fields that are not set stay null and can be left out of partial update
        /// objects.
        /// </summary>
        public int? date_format;
        public Ftp ftp;
        public GENDER? gender;
        public string language_code;
        public int? measurement_unit;
        public string nickname;
        public SharedStatus sharedStatus;
        public int? status;
        public int? time_format;
        public Weight weight;

        /// <summary>
        /// Initializes a new instance of the <see cref="UsersJson"/> class.
        /// </summary>
        public UsersJson() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UsersJson"/> class.
        /// </summary>
        /// <param name="json">The json.</param>
        public UsersJson(UsersJson json)
        {
            birthday = json.birthday;
            date_format = json.date_format;
            // Copies references, so the Ftp, Weight and SharedStatus objects are shared with the
            // source.
            ftp = json.ftp;
            gender = json.gender;
            language_code = json.language_code;
            measurement_unit = json.measurement_unit;
            nickname = json.nickname;
            sharedStatus = json.sharedStatus;
            status = json.status;
            time_format = json.time_format;
            weight = json.weight;
        }

        // Segment for FTP
        public class Ftp
        {
            /// <summary>
            /// A null timestamp reads as Unix time 0 through the Users properties.
            /// </summary>
            public long? timestamp;
            public float value;
        }

        // Segment for Sharing
        // NOTE: The key names are in lowercase (actual app's capital letters is setting status display keys for names)
        public class SharedStatus
        {
            /// <summary>
            /// Lower-case names must match the JSON keys.
            /// </summary>
            public bool facebook;
            public bool link;
            public bool strava;
            public bool todaysplan;
            public bool trainingpeaks;
            public bool twitter;
        }

        // Segment for Weight
        public class Weight
        {
            public float value;
            public long? timestamp;
        }
    }
}

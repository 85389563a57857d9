using Newtonsoft.Json;

namespace DeviceApp.Model.SyvoTor.JSON
{
    // Ride data upload results are mapped using this object.
    [JsonObject]
    public class ResultLogJson
    {
        /*
            {
                "message" : "Process Success",
                "workouts" : [
                    {
                        "message" : "Process Success",
                        "ext" : ".fit",
                        "file_hash" : "d2d00f5c22385fbdf2eb55b9ef2bcb27",
                        "is_valid" : true,
                        "name" : "test",
                        "status" : 200,
                        "workout_id" : 1234,
                        "workout_name" : "name of the workout"
                    }
                ]
            }
        */

        // http status code - 200 means success.
        public const int HttpResponseSuccess = 200;

        /// <summary>
        /// Set by the app, not read from the response body, because it has no JsonProperty. It
        /// starts at 200, so an object built without a network call reports success.
        /// </summary>
        public int NetworkStatus { get; set; } = HttpResponseSuccess;

        [JsonProperty("message")]
        public string Message { get; set; }

        // http result code - 200 indicates success.
        [JsonProperty("status")]
        public int Status { get; set; } = -1;

        /// <summary>
        /// Null when the response has no "workouts" key.
        /// </summary>
        [JsonProperty("workouts")]
        public Workout[] Workouts { get; set; }

        [JsonObject]
        public class Workout
        {
            [JsonProperty("message")]
            public string Message { get; set; }

            [JsonProperty("ext")]
            public string Extension { get; set; }

            [JsonProperty("file_hash")]
            public string FileHash { get; set; }

            [JsonProperty("is_valid")]
            public bool IsValid { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            /// <summary>
            /// Status is per workout and also defaults to -1. Check each entry, because the overall
            /// status does not cover each file.
            /// </summary>
            [JsonProperty("status")]
            public int Status { get; set; } = -1;

            [JsonProperty("workout_id")]
            public int WorkoutId { get; set; }

            [JsonProperty("workout_name")]
            public string WorkoutName { get; set; }
        }
    }
}

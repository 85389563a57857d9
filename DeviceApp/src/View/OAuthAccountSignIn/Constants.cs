namespace DeviceApp.View.OAuthAccountSignIn
{
    /// <summary>
    /// Sign-in values of the outside services. The ids and secrets are the app owner's and stay
    /// placeholders, as the code's other credentials are (in the forms that the redirect
    /// addresses and the service's JSON need). Each server address is a setting that
    /// keeps the service's own address as its default; the addresses of one host are built on it.
    /// </summary>
    public static class Constants
    {
        // Facebook (implicit flow, redirect "fb{app id}://authorize")
        public static readonly string AndroidFacebookAppID = "0000000000000001";
        public static readonly string AndroidFacebook_RedirectUrl = "fb0000000000000001://authorize";
        public static readonly string iOSFacebookAppID = "0000000000000002";
        public static readonly string iOSFacebook_RedirectUrl = "fb0000000000000002://authorize";
        public static readonly string Facebook_Scope = "email";
        public static string Facebook_AuthorizeUrl { get; set; } = "https://www.facebook.com/dialog/oauth/";

        // Google (code flow, the id_token goes to the cloud service)
        public static readonly string AndroidGoogleClientID = "YOUR-GOOGLE-CLIENT-ID.apps.googleusercontent.com";
        public static readonly string AndroidGoogleRedirectUrl = "com.googleusercontent.apps.YOUR-GOOGLE-CLIENT-ID:/oauth2redirect";
        public static readonly string iOSGoogleClientID = "YOUR-GOOGLE-IOS-CLIENT-ID.apps.googleusercontent.com";
        public static readonly string iOSGoogleRedirectUrl = "com.googleusercontent.apps.YOUR-GOOGLE-IOS-CLIENT-ID:/oauth2redirect";
        public static readonly string Google_Scope = "openid email";
        public static string Google_AuthorizeUrl { get; set; } = "https://accounts.google.com/o/oauth2/auth";
        public static string Google_AccessTokenUrl { get; set; } = "https://www.googleapis.com/oauth2/v4/token";

        // RideWithGPS (the login form is posted to this address)
        public static string RideWithGPSServerUrl { get; set; } = "https://ridewithgps.com/";
        public static string RideWithGPSAuthorizeUrl => RideWithGPSServerUrl + "users/current.json";

        // Strava
        public static string StravaServerUrl { get; set; } = "https://www.strava.com/";
        public static string StravaApiUrl => StravaServerUrl + "api/v3/";
        public static readonly string StravaClientid = "YOUR_STRAVA_CLIENT_ID";
        public static readonly string StravaClientSecret = "YOUR_STRAVA_CLIENT_SECRET";
        public static readonly string StravaScope = "read,read_all";
        public static string StravaAuthorizeUrl => StravaServerUrl + "oauth/authorize";
        public static string StravaAccessTokenUrl => StravaServerUrl + "oauth/token";
        public static string StravaDeauthorizeUrl => StravaServerUrl + "oauth/deauthorize";

        // TrainingPeaks (sign-in and API are on two hosts)
        public static string TrainingPeaksOAuthServerUrl { get; set; } = "https://oauth.trainingpeaks.com/";
        public static string TrainingPeaksApiServerUrl { get; set; } = "https://api.trainingpeaks.com/";
        public static readonly string TrainingPeaksClientid_Android = "YOUR_TRAININGPEAKS_CLIENT_ID_ANDROID";
        public static readonly string TrainingPeaksClientCecret_Android = "YOUR_TRAININGPEAKS_CLIENT_SECRET_ANDROID";
        public static readonly string TrainingPeaksClientid_iOS = "YOUR_TRAININGPEAKS_CLIENT_ID_IOS";
        public static readonly string TrainingPeaksClientCecret_iOS = "YOUR_TRAININGPEAKS_CLIENT_SECRET_IOS";
        public static readonly string TrainingPeaksScope = "workouts:wod";
        public static string TrainingPeaksAuthorizeUrl => TrainingPeaksOAuthServerUrl + "OAuth/Authorize";
        public static string TrainingPeaksAccessTokenUrl => TrainingPeaksOAuthServerUrl + "oauth/token";
        public static string TrainingPeaksDeauthorizeUrl => TrainingPeaksOAuthServerUrl + "oauth/deauthorize";
    }
}

using Xamarin.Auth;

namespace DeviceApp
{
    /// <summary>
    /// Shared OAuth2Authenticator. It stays null until assigned.
    /// </summary>
    public class AuthenticationState
    {
        //
        // Set this static member to an instance of
        // OAuth2Authenticator after instantiation to
        // create a singleton instance for use in your
        // application.
        //
        public static OAuth2Authenticator Authenticator;
    }
}

/*
 * Turns the phone's Java locale into a .NET culture and makes a chosen culture current, registered
 * with Xamarin.Forms' dependency service.
 */
using System.Globalization;
using System.Threading;

[assembly: Xamarin.Forms.Dependency(typeof(DeviceApp.Droid.Localize))]

namespace DeviceApp.Droid
{
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            // The phone's locale, e.g. "ja_JP" as "ja-JP"; a culture .NET lacks falls back to its language.
            var locale = Java.Util.Locale.Default;
            try
            {
                return new CultureInfo(locale.ToString().Replace("_", "-"));
            }
            catch (CultureNotFoundException)
            {
                return new CultureInfo(locale.Language);
            }
        }

        public void SetLocale(CultureInfo cl)
        {
            // The defaults apply to other threads, and the current thread's cultures are also
            // assigned directly here.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = cl;
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = cl;
        }
    }
}

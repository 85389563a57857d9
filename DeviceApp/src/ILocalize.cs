/*
 * Gets the current culture and sets a new one.
 */
using System.Globalization;

namespace DeviceApp
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo cl);
    }
}

/*
 * Temperature and weight units, with Celsius and kilograms at zero.
 */
using SQLite;

namespace CacheDataProvider
{
    public enum TEMPERATURE_UNIT
    {
        CELSIUS = 0,
        FAHRENHEIT = 1,
    }

    public enum WEIGHT_UNIT
    {
        KG = 0,
        POUND = 1,
    }
}

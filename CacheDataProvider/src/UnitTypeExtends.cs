/*
 * Maps a UNIT_TYPE to display units. NOT_SI selects miles, Fahrenheit and pounds, and any other
 * value selects kilometres, Celsius and kilograms.
 */
namespace CacheDataProvider
{
	public static class UnitTypeExtends
	{
		public static string ToDistance(this UNIT_TYPE unitType, int meter) {
			if (unitType == UNIT_TYPE.NOT_SI) {
				// 0.62137 is miles per kilometre, so metres are converted to kilometres first; 1000 gives
				// "0.6 mile".
				return (meter / 1000f * 0.62137f).ToString("F1") + " mile";
			} else {
				// Below 1000 the value prints in metres, and this includes negatives. From 1000
				// up, integer division truncates, so 1999 prints "1 km".
				if (meter < 1000) return $"{meter} m";
				return $"{meter / 1000} km";
			}
		}

		public static DISTANCE_TYPE ToDistanceType(this UNIT_TYPE unitType)
		{
			if (unitType == UNIT_TYPE.NOT_SI)
				return DISTANCE_TYPE.MILE;

			return DISTANCE_TYPE.KM;
		}

		public static TEMPERATURE_UNIT ToTemperatureUnit(this UNIT_TYPE unitType)
		{
			if (unitType == UNIT_TYPE.NOT_SI)
				return TEMPERATURE_UNIT.FAHRENHEIT;

			return TEMPERATURE_UNIT.CELSIUS;
		}

		public static WEIGHT_UNIT ToWeightUnit(this UNIT_TYPE unitType)
		{
			if (unitType == UNIT_TYPE.NOT_SI)
				return WEIGHT_UNIT.POUND;

			return WEIGHT_UNIT.KG;
		}
	}
}

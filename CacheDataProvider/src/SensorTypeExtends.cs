/*
 * Groups sensor types that count as interchangeable and maps each type onto a parallel sort enum.
 * DI2 and SHIFTER stand for each other. SPEED_AND_CADENCE stands for both SPEED and CADENCE, but
 * SPEED and CADENCE do not stand for each other. For each type listed, ToSameTypes returns exactly
 * the types that IsSameType accepts for it.
 */
using System.Collections.Generic;

namespace CacheDataProvider
{
	public static class SensorTypeExtends
	{
		/// <summary>
		/// Maps each type to the sort member of the same name. UNKNOWN, and any value not listed,
		/// maps to SENSOR_TYPE_4_SORT.UNKNOWN.
		/// </summary>
		public static SENSOR_TYPE_4_SORT ToSensorType4Sort(this SENSOR_TYPE sensorType)
		{
			switch (sensorType)
			{
				case SENSOR_TYPE.DI2:
					return SENSOR_TYPE_4_SORT.DI2;
				case SENSOR_TYPE.POWER_METER:
					return SENSOR_TYPE_4_SORT.POWER_METER;
				case SENSOR_TYPE.SMART_TRAINER:
					return SENSOR_TYPE_4_SORT.SMART_TRAINER;
				case SENSOR_TYPE.SHIFTER:
					return SENSOR_TYPE_4_SORT.SHIFTER;
				case SENSOR_TYPE.LIGHT:
					return SENSOR_TYPE_4_SORT.LIGHT;
				case SENSOR_TYPE.PMS_R:
					return SENSOR_TYPE_4_SORT.PMS_R;
				case SENSOR_TYPE.PMS_L:
					return SENSOR_TYPE_4_SORT.PMS_L;
				case SENSOR_TYPE.HEARTRATE:
					return SENSOR_TYPE_4_SORT.HEARTRATE;
				case SENSOR_TYPE.SPEED_AND_CADENCE:
					return SENSOR_TYPE_4_SORT.SPEED_AND_CADENCE;
				case SENSOR_TYPE.CADENCE:
					return SENSOR_TYPE_4_SORT.CADENCE;
				case SENSOR_TYPE.SPEED:
					return SENSOR_TYPE_4_SORT.SPEED;
				case SENSOR_TYPE.UNKNOWN:
				default:
					return SENSOR_TYPE_4_SORT.UNKNOWN;
			}
		}

		public static bool IsSameType(this SENSOR_TYPE sensorType, SENSOR_TYPE other)
		{
			// This test runs before the equality check, so UNKNOWN never matches anything, not
			// even UNKNOWN.
			if (sensorType == SENSOR_TYPE.UNKNOWN || other == SENSOR_TYPE.UNKNOWN) return false;

			if (sensorType == other) return true;

			switch(sensorType)
			{
				case SENSOR_TYPE.DI2:		return (other == SENSOR_TYPE.SHIFTER);
				case SENSOR_TYPE.SHIFTER:	return (other == SENSOR_TYPE.DI2);

				// A combined sensor matches either single sensor. For example, SPEED_AND_CADENCE
				// with SPEED is true, while SPEED with CADENCE falls to the false below.
				case SENSOR_TYPE.SPEED_AND_CADENCE:	return (other == SENSOR_TYPE.SPEED || other == SENSOR_TYPE.CADENCE);
				case SENSOR_TYPE.CADENCE:
				case SENSOR_TYPE.SPEED:
					return (other == SENSOR_TYPE.SPEED_AND_CADENCE);
			}

			return false;
		}

		/// <summary>
		/// Returns a new array on each call, with the input type always included when it is listed.
		/// </summary>
		public static IEnumerable<SENSOR_TYPE> ToSameTypes(this SENSOR_TYPE sensorType)
		{
			switch (sensorType)
			{
				case SENSOR_TYPE.DI2:
				case SENSOR_TYPE.SHIFTER:
					return new[] {SENSOR_TYPE.DI2, SENSOR_TYPE.SHIFTER};

				case SENSOR_TYPE.POWER_METER:
				case SENSOR_TYPE.SMART_TRAINER:
				case SENSOR_TYPE.LIGHT:
				case SENSOR_TYPE.PMS_R:
				case SENSOR_TYPE.PMS_L:
				case SENSOR_TYPE.HEARTRATE:
					return new[] {sensorType};

				case SENSOR_TYPE.SPEED_AND_CADENCE:
					return new[] {SENSOR_TYPE.SPEED, SENSOR_TYPE.CADENCE, SENSOR_TYPE.SPEED_AND_CADENCE};

				case SENSOR_TYPE.CADENCE:
					return new[] {SENSOR_TYPE.CADENCE, SENSOR_TYPE.SPEED_AND_CADENCE};

				case SENSOR_TYPE.SPEED:
					return new[] {SENSOR_TYPE.SPEED, SENSOR_TYPE.SPEED_AND_CADENCE};
			}

			// UNKNOWN, and any type not listed, yields an empty sequence rather than null.
			return new SENSOR_TYPE[]{};
		}

	}
}

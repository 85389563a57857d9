/*
 * Builds the values for a number picker from min to max inclusive as a pair: the formatted strings
 * and the same strings labelled with an optional sign and a unit.
 */
using System.Collections.Generic;
using System.Linq;

namespace DeviceApp.View
{
	public static class NumberPickerListMaker
	{
		public static (IList<string>, IList<string>) MakeRange(decimal min, decimal max, string unit = "", string format = "F0", string sign = "")
		{
			// D2 gives two-digit integers starting from min truncated to int, e.g. 5 to 12 gives
			// "05" through "12".
			if (format == "D2")
			{
				var ressultList = new List<string>();
				for (int i = (int)min; i <= max; i++)
				{
					var num = i.ToString(format);
					ressultList.Add(num);
				}
				return (ressultList, ConvertWithSign(ressultList));
			}

			// The step is the smallest digit the format shows, e.g. F1 from 1 to 1.3 gives 1.0,
			// 1.1, 1.2, 1.3; any other format steps by 1.
			decimal visibleStep = 1;
			if (format == "F1") { visibleStep = 0.1m; }
			else if (format == "F2") { visibleStep = 0.01m; }
			else if (format == "F3") { visibleStep = 0.001m; }
			else if (format == "F4") { visibleStep = 0.0001m; }

			IList<string> result = new List<string>();
			for (decimal value = min; value <= max;)
			{
				var num = value.ToString(format);
				result.Add(num);
				value += visibleStep;
			}

			// Labels are value, space, unit, or sign, space, value, space, unit when a sign is
			// given, e.g. "1.0 km".
			IList<string> ConvertWithSign(IList<string> l)
			{
				if (string.IsNullOrEmpty(sign))
				{
					return l.Select(i => i + " " + unit).ToList();
				}
				else
				{
					return l.Select(i => sign + " " + i + " " + unit).ToList();
				}
			}

			return (result, ConvertWithSign(result));
		}
	}
}

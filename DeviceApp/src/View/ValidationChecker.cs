/*
 * Static input checks: a numeric range test on the value as rounded by a display format, and an
 * allowed-character test for text.
 */
using System;
using System.Text.RegularExpressions;

namespace DeviceApp.View
{
	public static class ValidationChecker
	{
		public static bool IsRange(string target, string format, decimal min, decimal max)
		{
			try
			{
				// フォーマットが適切でない場合は不正な値とする
				var checkNum = Convert.ToDouble(target);
				// The number is rounded through the format so that the displayed value is checked,
				// e.g. "5.04" with F1 becomes 5.0; any parse or format exception returns false.
				checkNum = Convert.ToDouble(checkNum.ToString(format));
				if (Convert.ToDouble(min) <= checkNum && checkNum <= Convert.ToDouble(max))
				{
					return true;
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}
		public static bool IsValidText(string target, bool unnecessaryInputFilter)
		{
			if (unnecessaryInputFilter == true)
			{
				return true;
			}
			// Accepts one or more printable ASCII characters, whitespace or yen signs; an empty
			// string fails.
			return Regex.IsMatch(target, @"^[0-9a-zA-Z!-~\s¥¥]+$");
		}
	}
}

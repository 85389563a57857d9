/*
 * Formats a DateTime as a date, or as a date with 24-hour hours and minutes, in the field order a
 * DATE_TYPE selects. In .NET custom formats "/" is the culture's date separator, so the output may
 * not contain slashes.
 */
using System;

namespace CacheDataProvider
{
	public static class DateTypeExtends
	{
		public static string ToDateString(this DATE_TYPE dateType, DateTime dateTime)
		{
			switch (dateType)
			{
				case DATE_TYPE.MMDDYYYY:
					return dateTime.ToString("MM/dd/yyyy");

				case DATE_TYPE.DDMMYYYY:
					return dateTime.ToString("dd/MM/yyyy");

				// Any DATE_TYPE value not listed above falls through to the year-first format.
				default:
				case DATE_TYPE.YYYYMMDD:
					return dateTime.ToString("yyyy/MM/dd");
			}
		}

		public static string ToDateTimeString(this DATE_TYPE dateType, DateTime dateTime)
		{
			switch (dateType)
			{
				case DATE_TYPE.MMDDYYYY:
					return dateTime.ToString("MM/dd/yyyy HH:mm");

				case DATE_TYPE.DDMMYYYY:
					return dateTime.ToString("dd/MM/yyyy HH:mm");

				// Unlisted values use year-first order here too, matching ToDateString.
				default:
				case DATE_TYPE.YYYYMMDD:
					return dateTime.ToString("yyyy/MM/dd HH:mm");
			}
		}
	}
}

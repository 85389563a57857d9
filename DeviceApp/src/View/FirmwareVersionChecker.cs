/*
 * Decides whether a device firmware version string sorts below a version listed in CA600Version.
 */
using System;
using DeviceApp.Common;

namespace DeviceApp.View
{
	public static class FirmwareVersionChecker
	{
		/// <summary>本体バージョンが古いか判定</summary>
		/// <param name="targetVersion">判定したいバージョン</param>
		public static bool IsOlder(string currentVersion, CA600Version targetVersion)
		{
			// Null, empty or fewer than three dot-separated parts all count as not older.
			if (currentVersion == null || currentVersion == "")
			{
				Logger.W("FirmwareVersion is null");
				return false;
			}

			var versionArray = currentVersion.Split('.');
			if (versionArray.Length < 3)
			{
				Logger.W("illegal FirmwareVersion format:" + currentVersion);
				return false;
			}
			// Only the first two parts are kept, e.g. "20190320.03.1" becomes "20190320.03".
			var versionString = versionArray[0] + "." + versionArray[1];

			// enumを、"yyyyMMdd.NN"の形式にする。
			var targetVersionString = targetVersion.ToString().Replace("V_", "").Replace("_", ".");

			// Compared as strings: "20190131.02" against V_20190131_03, which becomes
			// "20190131.03", is smaller, so the result is true.
			if (0 > versionString.CompareTo(targetVersionString))
			{
				Logger.I($"{currentVersion} is older than {targetVersion}");
				return true;
			}
			return false;
		}

		/// <summary>CA600のバージョン</summary>
		public enum CA600Version
		{
			V_20190131_03,
			V_20190320_03,
			V_20190326_03,
			V_20190509_03,
			V_20190527_03,
			V_20190528_03,
			V_20190611_03,
			V_20190625_03,
		}
	}
}

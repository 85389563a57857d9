/*
 * Compile-time defaults for date notation and weight unit, plus birthday bounds written as
 * year/month/day strings.
 */
using System;
using CacheDataProvider;
namespace DeviceApp.ViewModel
{
    public class DefaultValue
    {
        // 日付表記
        public const DATE_TYPE DateType = DATE_TYPE.YYYYMMDD;
        // 単位設定（kg, lb）
        public const WEIGHT_UNIT WeightUnit = WEIGHT_UNIT.KG;

        // 生年月日MIN値
        public const String BirthdayMin = "1900/1/1";
        // 生年月日MAX値
        public const String BirthdayMax = "2037/12/31";
    }
}

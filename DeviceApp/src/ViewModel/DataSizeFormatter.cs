/*
 * Turns a non-negative byte count into a short size string by dividing by 1024 until the value
 * drops below 1024 or the largest unit, GB, is reached. Values under 10 keep one decimal and
 * larger ones are rounded to a whole number, so 1536 gives 1.5KB and 512 gives 512Byte.
 */
using System;
namespace DeviceApp.ViewModel
{
    /// <summary>
    /// データ容量を示す表記文字列を整形するフォーマッタ
    /// </summary>
    class DataSizeFormatter
    {
        /// <summary>
        /// データ容量を示す表記文字列リスト
        /// </summary>
        private static string[] UNIT_SUFFIX = { "Byte", "KB", "MB", "GB"};
        /// <summary>
        /// データ容量 1024byteごとに次の単位を表記する
        /// </summary>
        private const long METRIC_PREFIX_STEP = 1024L;
        /// <summary>
        /// データ容量を整形して出力する
        /// </summary>
        /// <param name="ByteSize">格納容量</param>
        /// <returns>
        /// 整形したデータ容量の文字列（10未満は小数点1桁、それ以外は整数で表記。マイナス値の場合は空文字）
        /// </returns>
        public static string Format(long ByteSize)
        {
            string FormattedDataSize = "";

            // バイトサイズがマイナス値の時は、フォーマットせず処理を抜ける
            if (ByteSize < 0)
            {
                return FormattedDataSize;
            }

            // Byte単位から格納容量計算を計算していくため、Long型からDouble型にキャスト
            double Value = ByteSize;
            // Each pass either formats with the current suffix or divides by 1024 and moves on;
            // the last-index test stops at GB, so 5 TB comes out as 5120GB.
            for (int IdxUnitSuffix = 0; IdxUnitSuffix < UNIT_SUFFIX.Length; IdxUnitSuffix++)
            {
                if (Value < METRIC_PREFIX_STEP
                    || IdxUnitSuffix == UNIT_SUFFIX.Length - 1)
                {
                    if (Value < 10)
                    {
                        // Zero bytes prints as 0.0Byte here, and the decimal separator follows the
                        // current culture.
                        FormattedDataSize = string.Format("{0:#0.0}{1}", Value,
                                                                     UNIT_SUFFIX[IdxUnitSuffix]);
                    }
                    else
                    {
                        FormattedDataSize = string.Format("{0:#}{1}", Value,
                                                                      UNIT_SUFFIX[IdxUnitSuffix]);
                    }

                    break;
                }
                else
                {
                    Value /= METRIC_PREFIX_STEP;
                }
            }

            return FormattedDataSize;
        }
    }
}

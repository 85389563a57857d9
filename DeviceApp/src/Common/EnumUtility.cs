/*
 * Extension helpers that map ints and bytes to enum members, either by value or by position in
 * Enum.GetValues, and map a member back to its position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceApp.Common
{
    /// <summary>
    /// Enumのユーティリティ
    ///
    /// IndexOf
    ///      浮動小数点等、配列で扱えない属性において
    ///      Enumの定義に対してのindex値を算出して戻す
    ///      見つからない場合は、-1で戻す
    ///
    /// FindFirstOrDefault<T>(int value)
    ///　　　 値に対応するTypeを検索し、自分自身のTypeを戻す
    ///      見つからない場合は、既定値で戻す
    ///
    /// FindFirstIndexOrDefault<T>(int index)
    ///　　　Indexに対応するTypeを検索し、自分自身のTypeを戻す
    ///      見つからない場合は、既定値で戻す
    ///
    /// AsEnumerable()
    ///      Enumの値を列挙して戻す
    /// </summary>
    public static class EnumUtility
    {
        /// <summary>
        /// Converts value with Enum.ToObject and matches it against each defined member. An
        /// undefined value returns default(T), so 99 for ERROR gives SUCCESS.
        /// </summary>
        public static T FindFirstOrDefault<T>(this int value) where T : struct =>
            Enum.GetValues(typeof(T)).Cast<T>().FirstOrDefault(v => v.Equals(Enum.ToObject(typeof(T), value)));

        /// <summary>
        /// Position follows Enum.GetValues, which orders members by underlying value rather than by
        /// declaration. An out-of-range index gives default(T).
        /// </summary>
        public static T FindFirstIndexOrDefault<T>(this int index) where T : struct =>
            Enum.GetValues(typeof(T)).Cast<T>().Select((v, i) => new
            {
                Value = v,
                Index = i
            }).FirstOrDefault(pair => pair.Index == index)?.Value ?? default;

        /// <summary>
        /// For ERROR, IndexOf(ACCEPT) is 1; a value matching no defined member gives -1.
        /// </summary>
        public static int IndexOf<T>(this T type) where T : struct => Enum.GetValues(typeof(T)).Cast<T>().Select((v, i) => new
        {
            Value = v,
            Index = i
        }).FirstOrDefault(pair => pair.Value.Equals(type))?.Index ?? -1;

        public static T FindFirstOrDefault<T>(this byte value) where T : struct => FindFirstOrDefault<T>((int)value);

        public static T FindFirstIndexOrDefault<T>(this byte index) where T : struct => FindFirstIndexOrDefault<T>((int)index);

        public static IEnumerable<T> AsEnumerable<T>() where T : struct => Enum.GetValues(typeof(T)).Cast<T>();
    }
}

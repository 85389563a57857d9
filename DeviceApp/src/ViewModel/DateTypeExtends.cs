/*
 * Builds a table on first use that pairs every DATE_TYPE value with its display text, and converts
 * between a value and its position in that table so a list control can bind to the texts by index.
 * Positions come from enumerating the dictionary, which is the same order in which ToList returns
 * the texts, so a selected list index maps back through ToDateType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CacheDataProvider;
using DeviceApp.Common;
namespace DeviceApp.ViewModel
{
    public static class DateTypeExtends
    {
        /// <summary>
        /// Stays null until the first public call and is never rebuilt afterwards.
        /// </summary>
        private static Dictionary<DATE_TYPE, String> sMyDic;
        private static void CreateMyDic()
        {
            if (sMyDic != null)
            {
                return;
            }
            sMyDic = new Dictionary<DATE_TYPE, string>();
            foreach (DATE_TYPE type in Enum.GetValues(typeof(DATE_TYPE)))
            {
                sMyDic.Add(type, CacheDataDefineExtends.ToText(type));
            }
        }
        /// <summary>
        /// Dictionary.Valueからenumを返す
        /// </summary>
        /// <param name="index">Dictionary.ValueのIndex</param>
        /// <returns>enum</returns>
        public static DATE_TYPE ToDateType(int index)
        {
            if (sMyDic == null)
            {
                CreateMyDic();
            }
            // Linear scan that pairs each entry with its position; index 1, for example, returns
            // the key of the second entry.
            foreach(var box in sMyDic.Select((Entry, Index) => new { Entry, Index }))
            {
                if (box.Index == index)
                {
                    return box.Entry.Key;
                }
            }
            // An index out of range falls back to MMDDYYYY.
            return DATE_TYPE.MMDDYYYY;
        }
        /// <summary>
        /// 指定されたTypeに対応するIndexを返す
        /// </summary>
        /// <param name="type">指定するtype</param>
        /// <returns>該当するindex無し:-1、該当あり：0以上</returns>
        public static int GetIndex(DATE_TYPE type)
        {
            if (sMyDic == null)
            {
                CreateMyDic();
            }
            foreach (var box in sMyDic.Select((Entry, Index) => new { Entry, Index }))
            {
                if (box.Entry.Key == type)
                {
                    return box.Index;
                }
            }
            // Reached only when type is not among the values Enum.GetValues returned, such as an
            // integer cast to DATE_TYPE.
            return -1;
        }
        /// <summary>
        /// List返却
        /// </summary>
        /// <returns>Listにして返す</returns>
        public static List<String> ToList()
        {
            if (sMyDic == null)
            {
                CreateMyDic();
            }
            // Returns a new list on each call, so changing it leaves the table untouched.
            return sMyDic.Values.ToList();
        }
    }
}

/*
 * Turns map and timezone ids into display names read from XML files embedded in the assembly. Map,
 * Timezone, Maps and Timezones each load their table on first use through LoadTranslationTable.
 * That method picks the resource named by AppResources, falls back to a default file, and records
 * ids in document order in a matching list. Lookups strip one trailing '/' and return the key
 * unchanged when the table or the entry is missing. A table that failed to load stays null, so
 * each later call tries to load it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace DeviceApp.Common
{
    internal class Translator
    {
        /// <summary>
        /// Maps each id to its display name. Null until loaded, or when loading fails.
        /// </summary>
        private static Dictionary<string, string> MapNameTable { get; set; }
        /// <summary>
        /// Map ids in the order the XML lists them, which Maps uses to keep that order.
        /// </summary>
        private static List<string> MapCodeOrderList { get; set; }
        private static Dictionary<string, string> TimezoneTable { get; set; }
        private static List<string> TimezoneIdOrderList { get; set; }

        /// <summary>
        /// Prepended to the converted resource path to form the manifest resource name.
        /// </summary>
        private const string ResourcePathPrefix = "DeviceApp.Resource.";
        /// <summary>
        /// Used when the name from AppResources has no matching embedded resource.
        /// </summary>
        private const string MapNameDefaultPath = "DeviceApp.Resource.xml.maps.xml";
        private const string TimezoneDefaultPath = "DeviceApp.Resource.xml.timezones.xml";
        private const string RootTagMapName = "maps";
        private const string ElementTagMapName = "map";
        private const string RootTagTimezone = "timezones";
        private const string ElementTagTimezone = "timezone";
        private const string AttrId = "id";

        #region public static method

        /// <summary>
        /// Locale無しの地図名が指定された場合の翻訳結果を返す
        /// </summary>
        /// <param name="key">翻訳元の地図名を指定する</param>
        /// <returns>取得できなかった場合はkeyで指定した値を返す</returns>
        public static string Map(string key)
        {
            string retValue = key;

            if (null == MapNameTable)
            {
                MapCodeOrderList = new List<string>();
                MapNameTable = LoadTranslationTable(Resource.AppResources.MapTranslationFilePath, RootTagMapName,
                    ElementTagMapName, AttrId, MapNameDefaultPath, MapCodeOrderList);
            }

            // Still null when no resource was found or the XML failed to parse, and the key is
            // then returned as is.
            if (null != MapNameTable)
            {
                string requestKey = key;
                // 末尾の '/' はキーとして使われていないため、除去してから比較する
                // valuesフォルダからの入力は末尾の'/'で終わることがあるため
                if (requestKey.EndsWith("/"))
                {
                    // Only one '/' is removed: "a/" becomes "a", while "a//" becomes "a/".
                    requestKey = requestKey.Remove(requestKey.Length - 1);
                }
                if (MapNameTable.ContainsKey(requestKey))
                {
                    retValue = MapNameTable[requestKey];
                }
            }

            return retValue;
        }

        /// <summary>
        /// Locale無しのTimezone名が指定された場合の翻訳結果を返す
        /// </summary>
        /// <param name="key">翻訳元のTimezone名を指定する</param>
        /// <returns>取得できなかった場合はkeyで指定した値を返す</returns>
        public static string Timezone(string key)
        {
            string retValue = key;

            if (null == TimezoneTable)
            {
                TimezoneIdOrderList = new List<string>();
                TimezoneTable = LoadTranslationTable(Resource.AppResources.TimezoneTranslationFilePath,
                    RootTagTimezone, ElementTagTimezone, AttrId, TimezoneDefaultPath, TimezoneIdOrderList);
            }

            // Same fallback as Map: without a table the key itself is returned.
            if (null != TimezoneTable)
            {
                string requestKey = key;
                // 末尾の '/' はValuesフォルダ内で利用していないため、除去してから比較する
                // valuesフォルダからキー名が来る場合は末尾の'/'で終わることがあるため
                if (requestKey.EndsWith("/"))
                {
                    requestKey = requestKey.Remove(requestKey.Length - 1);
                }
                if (TimezoneTable.ContainsKey(requestKey))
                {
                    retValue = TimezoneTable[requestKey];
                }
            }

            return retValue;
        }

        /// <summary>
        /// 地図名とLocale有りの地図名を
        /// 翻訳元の記載順に格納したKeyValuePairの配列で返す
        /// </summary>
        public static List<KeyValuePair<string, string>> Maps
        {
            get
            {
                if (null == MapNameTable)
                {
                    MapCodeOrderList = new List<string>();
                    MapNameTable = LoadTranslationTable(Resource.AppResources.MapTranslationFilePath, RootTagMapName,
                        ElementTagMapName, AttrId, MapNameDefaultPath, MapCodeOrderList);
                }
                var list = new List<KeyValuePair<string, string>>();
                if (MapNameTable != null && MapCodeOrderList != null)
                {
                    foreach (var key in MapCodeOrderList)
                    {
                        // Keys were stored without a trailing '/', so Map finds each one. A fresh
                        // list is built on every read and is empty if loading failed.
                        list.Add(new KeyValuePair<string, string>(key, Map(key)));
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// タイムゾーン名とLocale有りのタイムゾーン名を
        /// 翻訳元の記載順に格納したKeyValuePairの配列で返す
        /// </summary>
        public static List<KeyValuePair<string, string>> Timezones
        {
            get
            {
                if (null == TimezoneTable)
                {
                    TimezoneIdOrderList = new List<string>();
                    TimezoneTable = LoadTranslationTable(Resource.AppResources.TimezoneTranslationFilePath,
                        RootTagTimezone, ElementTagTimezone, AttrId, TimezoneDefaultPath, TimezoneIdOrderList);
                }
                var list = new List<KeyValuePair<string, string>>();
                if (TimezoneTable != null && TimezoneIdOrderList != null)
                {
                    foreach (var key in TimezoneIdOrderList)
                    {
                        // Same as Maps: document order, and an empty list when the table could not
                        // be loaded.
                        list.Add(new KeyValuePair<string, string>(key, Timezone(key)));
                    }
                }

                return list;
            }
        }

        #endregion public static method

        #region private static method

        private static Dictionary<string, string> LoadTranslationTable(string ResourceName, string RootTag,
            string ElementTag, string AttrTag, string DefaultResPath, List<string> OrderList)
        {
            // Folder separators become '.' and '-' becomes '_' to match embedded resource names.
            // For example, "xml/en-US/maps.xml" becomes "xml.en_US.maps.xml", then
            // "DeviceApp.Resource.xml.en_US.maps.xml".
            string convertedName = ResourceName.Replace("/", ".");

            convertedName = convertedName.Replace("\\", ".");

            convertedName = convertedName.Replace("-", "_");

            Assembly assembly = typeof(Translator).GetTypeInfo().Assembly;

            string myrName = ResourcePathPrefix + convertedName;

            Stream stream = assembly.GetManifestResourceStream(myrName);

            if (null == stream)
            {
                // Locale情報が取得できない場合や翻訳用のファイルが取得できない場合はデフォルトのファイルを読み込む
                stream = assembly.GetManifestResourceStream(DefaultResPath);
            }

            if (null == OrderList)
            {
                OrderList = new List<string>();
            }
            // Ensures the list holds only ids from this load.
            OrderList.Clear();

            Dictionary<string, string> retValue = null;
            if (null != stream)
            {
                try
                {
                    var xDoc = XDocument.Load(stream);
                    // A different root element yields null rather than an empty table.
                    if (RootTag == xDoc.Root.Name.LocalName)
                    {
                        retValue = new Dictionary<string, string>();
                        foreach (XElement element in xDoc.Root.Elements(ElementTag))
                        {
                            XAttribute attr = element.Attribute(AttrTag);
                            // Elements without the id attribute are skipped.
                            if (null != attr)
                            {
                                string key = attr.Value;
                                // 末尾の '/' はキーとして使われていないため、除去してから入力する
                                if (key.EndsWith("/"))
                                {
                                    key = key.Remove(key.Length - 1);
                                }
                                // A repeated id makes Add throw ArgumentException, which is not
                                // caught here.
                                retValue.Add(key, element.Value);
                                OrderList.Add(key);
                            }
                        }
                    }
                }
                catch (XmlException e)
                {
                    Console.WriteLine("Loading Resouce failed:" + e.Message);
                    // Malformed XML gives null, so the table stays unloaded.
                    return null;
                }
            }

            // Null when neither resource exists.
            return retValue;
        }
        #endregion private static method
    }
}

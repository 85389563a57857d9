/*
 * Builds a searchable menu index from an XML resource embedded in the assembly and answers keyword
 * searches over it. Read loads the resource once into the shared static SearchParameters and
 * rewrites its keyword and sub_category attributes into localized text from AppResources, so
 * searches match what the user sees. Search calls Read first, then tests every element below the
 * root and turns each match into a MenuSearchResult. That result carries a screen id, a breadcrumb
 * trail built by walking up through ancestors that have a screen_id, and three flags for states in
 * which the item cannot be used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using DeviceApp.Common;
using DeviceApp.Resource;

namespace DeviceApp.Model
{
    public static class CycleComputerMenuSearcher
    {
        /// <summary>
        /// Holds the localized document for the life of the process; it is null until a load
        /// succeeds.
        /// </summary>
        private static XDocument SearchParameters;

        public static void Read()
        {
            // 既に読込済みの場合は処理しない
            if(SearchParameters != null)
            {
                return;
            }
            
            // Any failure here is logged and leaves SearchParameters null, so the next call loads
            // it again.
            try
            {
                var assemblyInfo = typeof(CycleComputerMenuSearcher).GetTypeInfo().Assembly;
                var resourceNames = assemblyInfo.GetManifestResourceNames().ToList();
                // If more than one resource name contains the file name, each is loaded in turn
                // and the last one is kept.
                foreach (var e in resourceNames)
                {
                    if (e.Contains("SearchParameters.xml"))
                    {
                        using (var reader = new StreamReader(assemblyInfo.GetManifestResourceStream(e), Encoding.UTF8))
                        {
                            SearchParameters = XDocument.Load(reader);

                            // 言語可されていないキーワードがあればここで通訳する
                            var rootElements = SearchParameters.Descendants();
                            // Descendants() leaves out the root element itself, so the root's
                            // attributes are never translated.
                            foreach (var path in rootElements)
                            {
                                var attributes = path.Attributes();
                                foreach (var attr in attributes)
                                {
                                    if (attr.Name == "keyword" || attr.Name == "sub_category")
                                    {
                                        string yakudasu = string.Empty;
                                        try
                                        {
                                            string keystr = attr.Value;
                                            // Example: "Threshold2" becomes the localized
                                            // "Threshold" text with "2" appended.
                                            if(keystr == "Threshold1" || keystr == "Threshold2" || keystr == "Threshold3")
                                            {   // "しきい値1~3"はキーが分かれていため強制的に"しきい値"扱いとする
                                                yakudasu = AppResources.ResourceManager.GetString("Threshold");
                                                yakudasu += keystr.Replace("Threshold", "");
                                            }
                                            else
                                            {
                                                yakudasu = AppResources.ResourceManager.GetString(keystr);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            Logger.W("[" + attr.Value + "]" + "NotFound in AppResources.");
                                        }
                                        // A resource that is missing or that throws leaves the
                                        // attribute as an empty string, not the untranslated key.
                                        attr.Value = yakudasu ?? string.Empty;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.W("SearchParameters.xml load failed: " + ex.Message);
                SearchParameters = null;
            }
        }

        /// <summary>
        /// Matching ignores case, and the search runs over the translated text rather than resource
        /// keys. An empty searchKeyword matches every element whose target is true.
        /// </summary>
        public static List<MenuSearchResult> Search(string searchKeyword)
        {
            Read();

            var result = new List<MenuSearchResult>();
            if (SearchParameters == null)
            {
                return result;
            }
            var rootElements = SearchParameters.Descendants();
            foreach(var root in rootElements)
            {
                string screenId = root.Attribute("screen_id") == null ? "" : root.Attribute("screen_id").Value;
                string keyword = root.Attribute("keyword") == null ? "" : root.Attribute("keyword").Value;
                string subCategory = root.Attribute("sub_category") == null ? "" : root.Attribute("sub_category").Value;
                // An element with no target attribute is searchable. Only elements that have the
                // attribute and whose value parses as false are skipped.
                bool  target = root.Attribute("target") == null ? true : Convert.ToBoolean(root.Attribute("target").Value);
                
                string searchTarget = keyword;
                if (!string.IsNullOrEmpty(subCategory))
                {   // sub_categoryに何かが設定されているなら検索対象に含める
                    // Example: sub_category "Display" with keyword "Brightness" gives
                    // "[Display]Brightness", so a search for "display" also finds it. ItemName
                    // still gets only the keyword.
                    searchTarget = "[" + subCategory + "]" + keyword;
                }

                if (target == true && searchTarget.ToLower().Contains(searchKeyword.ToLower()))
                {
                    if (String.IsNullOrEmpty(screenId))
                    {
                        // An element with no screen_id of its own opens its parent's screen.
                        screenId = root.Parent.Attribute("screen_id").Value;
                    }

                    var breadcrumbs = CreateBreadcrumbs(root);
                    // A missing flag becomes "False", so Boolean.Parse gives false, meaning the
                    // item stays usable in that state.
                    var suppress_in_disconnect = root.Attribute("suppress_in_disconnect")?.Value ?? false.ToString();
                    var cannotUseInDisconnect = Boolean.Parse(suppress_in_disconnect);
                    var suppress_in_downloading = root.Attribute("suppress_in_downloading")?.Value ?? false.ToString();
                    var cannotUseInDownloading = Boolean.Parse(suppress_in_downloading);
                    var suppress_in_logging = root.Attribute("suppress_in_logging")?.Value ?? false.ToString();
                    var cannotUseInLogging = Boolean.Parse(suppress_in_logging);

                    MenuSearchResult menuResult = new MenuSearchResult(screenId, keyword, breadcrumbs).SetCannotUseIn(cannotUseInDisconnect, cannotUseInDownloading, cannotUseInLogging);

                    result.Add(menuResult);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the trail from the element upward and then reverses it, so the outermost screen
        /// comes first. Example: nested screens "Settings", "Display" and "Brightness" give
        /// "Settings &gt; Display &gt; Brightness". The element's own keyword is included only if
        /// it has a screen_id.
        /// </summary>
        private static string CreateBreadcrumbs(XElement element)
        {
            var list = new List<string>();
            if (element.Attribute("screen_id") != null)
            {
                var yakudasu = element.Attribute("keyword").Value;
                list.Add(yakudasu);
            }
            GetParentValue(element, list);
            list.Reverse();
            return string.Join(" > ", list);
        }

        /// <summary>
        /// Walks up recursively until the root and appends, in place, the keyword of each ancestor
        /// that has a screen_id. The caller relies on the list being filled, not on the return
        /// value.
        /// </summary>
        private static List<string> GetParentValue(XElement element, List<string> parents)
        {
            var parent = element.Parent;
            if (parent == null)
            {
                return parents;
            }

            if (parent.Attribute("screen_id") != null)
            {
                var yakudasu = parent.Attribute("keyword").Value;
                // The sub_category of the child being walked from is attached to its parent's
                // label. Example: parent "Display" and child sub_category "Advanced" give
                // "Display(Advanced)".
                if(element.Attribute("sub_category") != null)
                {
                    string subCategory = element.Attribute("sub_category") == null
                        ? "" : element.Attribute("sub_category").Value;
                    yakudasu = yakudasu + "(" + subCategory + ")";
                }

                parents.Add(yakudasu);
            }

            return GetParentValue(parent, parents);
        }
    }

    public class MenuSearchResult
    {
        public string ItemName { get; private set; }

        public string ScreenId { get; private set; }

        public string Breadcrumbs { get; private set; }

        public bool CannotUseInDisconnect { get; private set; }

        public bool CannotUseInLogging { get; private set; }

        public bool CannotUseInDownloading { get; private set; }

        internal MenuSearchResult(string screenId, string keyword, string breadcrumbs)
        {
            ScreenId = screenId;
            ItemName = keyword;
            Breadcrumbs = breadcrumbs;
        }

        /// <summary>
        /// Returns the same instance so it can be chained onto the constructor. Note the argument
        /// order: disconnect, downloading, logging.
        /// </summary>
        public MenuSearchResult SetCannotUseIn(bool disconnect, bool downloading, bool logging)
        {
            CannotUseInDisconnect = disconnect;
            CannotUseInLogging = logging;
            CannotUseInDownloading = downloading;
            return this;
        }
    }
}

/*
 * Loads and saves per-device page sets as XML files in a directory named after the device ID under
 * the data-field directory. It also serves sample pages, default page sets and default layouts
 * read from XML resources embedded in the assembly. Sample pages and default page sets are cached
 * in static tuples with the protocol version they were read for. They are reread only when the
 * target cycle computer's version lands on the other side of the cue-sheet threshold, and for
 * older devices cue-sheet parts are stripped. Sample-page filtering narrows by layout first, then
 * by numerical and graphical fields joined as a union.
 */
using DeviceApp.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Xamarin.Forms;
using DeviceApp.Model.CycleComputer;
using DeviceApp.View.DataFieldLayouts;
using DeviceApp.Properties;

namespace DeviceApp.Model.DataField
{
    static class PageSetManager
    {
        /// <summary>
        /// Guards GetPageSets and SetPageSets so a bulk read and a bulk write of a device directory
        /// do not interleave.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// Cache of sample pages paired with the protocol version they were read for; null until
        /// the first GetSamplePages call.
        /// </summary>
        private static Tuple<string, List<Page>> SamplePagesDatas;
        /// <summary>
        /// Same pairing for default page sets, filled by GetDefaultPageSet.
        /// </summary>
        private static Tuple<string, List<PageSetRoot>> DefaultPageSetsData;

        #region 本体アプリ疎通用プロパティ

        /// <summary>
        /// 指定したデバイスIDに紐づく対サイコンページセットの取得
        /// </summary>
        public static PageSetRoot[] GetPageSets(string deviceId)
        {
            lock (lockObj)
            {
                // One slot per name in CYCLE_COMPUTER_PAGESET; slots for which no file is read
                // stay null, so callers must check each slot for null.
                PageSetRoot[] retPageSets = new PageSetRoot[Define.CYCLE_COMPUTER_PAGESET.Count];

                try
                {
                    string directoryPath = Path.Combine(DeviceAppPath.GetDataFieldDirectory(), deviceId);

                    if (!Directory.Exists(directoryPath))
                    {
                        // 指定したデバイスIDに紐づくサイコンページセットが無い場合は空の配列を返す
                        return retPageSets;
                    }

                    // Slot i is the file's position in this path-sorted listing, and files that
                    // fail the name test also take a position, so a non-matching file leaves its
                    // slot null.
                    var pageSetXmlList = Directory.GetFiles(directoryPath).OrderBy(x => x).ToArray();

                    for (int i = 0; i < pageSetXmlList.Length; i++)
                    {
                        string pageSetName = Path.GetFileName(pageSetXmlList[i]);
                        // Only file names containing the standard or training page-set marker are
                        // deserialized.
                        if (pageSetName.Contains(Define.CYCLE_COMPUTER_PAGESET_FIXED)
                            || pageSetName.Contains(Define.CYCLE_COMPUTER_TRAINING_PAGESET_FIXED))
                        {
                            // DeviceId/PageSet[0-9].xml
                            using (var sr = new StreamReader(pageSetXmlList[i], Encoding.UTF8))
                            {
                                var xmlSerializer = new XmlSerializer(typeof(PageSetRoot));
                                var pageSetRoot = xmlSerializer.Deserialize(sr) as PageSetRoot;

                                retPageSets[i] = pageSetRoot;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any read or deserialization error is logged, and the array filled so far is
                    // returned instead of throwing.
                    Logger.LogException(ex);
                }
                return retPageSets;
            }
        }

        public static bool SetPageSets(PageSetRoot[] pageSetRoots, string deviceId)
        {
            lock (lockObj)
            {
                try
                {
                    string dirPath = Path.Combine(DeviceAppPath.GetDataFieldDirectory(), deviceId);

                    // A directory that cannot be created ends the write before any file is
                    // touched.
                    if (!DeviceAppPath.SafeCreateDirectory(dirPath))
                    {
                        return false;
                    }

                    // Writes one file per configured name, taking pageSetRoots in the same order,
                    // so the array needs at least CYCLE_COMPUTER_PAGESET.Count entries; an error
                    // midway leaves the earlier files already rewritten.
                    for (int i = 0; i < Define.CYCLE_COMPUTER_PAGESET.Count; i++)
                    {
                        // DeviceId/PageSet1.xml ～
                        string filePath = Path.Combine(dirPath, Define.CYCLE_COMPUTER_PAGESET[i] + ".xml");
                        // false as the second argument overwrites an existing file instead of
                        // appending to it.
                        using (var sw = new StreamWriter(filePath, false, Encoding.UTF8))
                        {
                            // 編集に使われるアプリで問題ないはずなのでSerializeで良い
                            var namespaces = new XmlSerializerNamespaces();
                            // Supplying an explicit namespace set limits the root element's
                            // namespace declarations to this xsi prefix.
                            namespaces.Add(Define.NAMESPACE_XSI_KEY, Define.NAMESPACE_XSI_VALUE);

                            var writer = XmlWriter.Create(sw);
                            // The processing instruction is written first so it comes before the
                            // serialized root element.
                            writer.WriteProcessingInstruction(Define.PROCESSING_INSTRUCTION_KEY, Define.PROCESSING_INSTRUCTION_VALUE);

                            var xmlSerializer = new XmlSerializer(typeof(PageSetRoot));
                            xmlSerializer.Serialize(writer, pageSetRoots[i], namespaces);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region サンプルページ読み込み関連

        private static List<Page> ReadSamplePages()
        {
            var pages = new List<Page>();

            try
            {
                // Resources come from the assembly that defines CycleComputerAccessor.
                var assembly = typeof(CycleComputerAccessor).GetTypeInfo().Assembly;

                foreach (var resourcePath in assembly.GetManifestResourceNames())
                {
                    // Each embedded resource whose name contains the sample prefix holds one
                    // PageRoot with a single page.
                    if (resourcePath.Contains(Define.SAMPLE_PAGE_PREFIX))
                    {
                        using (var sr = new StreamReader(assembly.GetManifestResourceStream(resourcePath), Encoding.UTF8))
                        {
                            var xmlSerializer = new XmlSerializer(typeof(PageRoot));
                            var pageRoot = xmlSerializer.Deserialize(sr) as PageRoot;

                            pages.Add(pageRoot.page);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error stops the scan but keeps the pages read before it.
                Logger.LogException(ex);
            }

            // The target cycle computer is taken from application properties; when it is absent,
            // no stripping happens.
            CycleComputer.CycleComputer cycleComputerObject
                = Application.Current.Properties[global::DeviceApp.PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer.CycleComputer;
            // For devices older than the cue-sheet renewal version, each cue-sheet part is reduced
            // to its GraphType attribute.
            if (cycleComputerObject != null && cycleComputerObject.HasOlderdProtocolVersionThan(Properties.ProtocolVersionProperties.DFRenewalCueSheetProtocolVersion))
            {
                pages = PageSetManager.RemoveChildNodesOfCueSheet(pages);
            }
            return pages;
        }

        private static List<PageSetRoot> ReadDefaultPageSets()
        {
            var pageSets = new List<PageSetRoot>();

            // 指定したプロトコルバージョンの範囲内のデフォルトセットをすべて取得する。
            // (4_75と4_85のデフォルトセットを同時に表示するわけではないので)
            try
            {
                var assembly = typeof(CycleComputerAccessor).GetTypeInfo().Assembly;

                foreach (var resourcePath in assembly.GetManifestResourceNames())
                {
                    if (resourcePath.Contains(Define.DEFAULT_PAGE_SET_PREFIX))
                    {
                        using (var sr = new StreamReader(assembly.GetManifestResourceStream(resourcePath), Encoding.UTF8))
                        {
                            var xmlSerializer = new XmlSerializer(typeof(PageSetRoot));
                            var pageSetRoot = xmlSerializer.Deserialize(sr) as PageSetRoot;

                            pageSets.Add(pageSetRoot);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            CycleComputer.CycleComputer cycleComputerObject
                = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer.CycleComputer;
            if (cycleComputerObject != null && cycleComputerObject.HasOlderdProtocolVersionThan(Properties.ProtocolVersionProperties.DFRenewalCueSheetProtocolVersion))
            {
                foreach (var item in pageSets)
                {
                    // The Pages array is turned into a list for stripping and back into an array,
                    // because RemoveChildNodesOfCueSheet takes a List<Page>.
                    item.PageSet.Pages = PageSetManager.RemoveChildNodesOfCueSheet(item.PageSet.Pages.ToList()).ToArray();
                }
            }
            return pageSets;
        }

        /// <summary>
        /// Changes the given pages in place and returns the same list; every graphical part must
        /// have a GraphType attribute, because First throws when none matches.
        /// </summary>
        private static List<Page> RemoveChildNodesOfCueSheet(List<Page> pages)
        {
            foreach (var page in pages)
            {
                foreach (var part in page.GraphicalParts)
                {
                    if (part.PartsAttributeSets.First(sets => sets.Name == "GraphType").Value
                        == DATA_FIELD_GRAPH.CueSheet.ToGraphType())
                    {
                        Logger.D("SamplePage" + page.Number + "-Part" + part.ID + " is CueSheet["
                                       + part.PartsAttributeSets.FirstOrDefault(set => set.Name == "DisplayType")?.Value
                                       + "] : Remove DisplayType");
                        // Replaces the whole attribute array, so DisplayType and every other
                        // attribute are dropped and only the cue-sheet GraphType is kept.
                        part.PartsAttributeSets = new PartsAttributeSet[] {
                            new PartsAttributeSet() { Name="GraphType", Value= DATA_FIELD_GRAPH.CueSheet.ToGraphType() }
                        };
                    }
                }
            }
            return pages;
        }

        /// <summary>
        /// Decides whether data cached for prevProtocol must be reread for currentProtocol: true
        /// when either is null or shorter than two characters, otherwise true only when the two lie
        /// on different sides of the threshold.
        /// </summary>
        private static bool MustReloadXml(string prevProtocol, string currentProtocol, string thresholdProtocol)
        {
            if (prevProtocol == null || currentProtocol == null
                || prevProtocol.Length < 2 || currentProtocol.Length < 2) return true;

            // The first two characters are dropped and the rest is parsed as a number. Example:
            // tails 3 and 5 against a threshold tail of 4 give false and true, which differ, so a
            // reload happens; tails 5 and 6 both give true, so the cache is kept.
            var prevOlder = double.Parse(prevProtocol.Substring(2)) > double.Parse(thresholdProtocol.Substring(2));
            var currentOlder = double.Parse(currentProtocol.Substring(2)) > double.Parse(thresholdProtocol.Substring(2));
            return prevOlder != currentOlder;
        }

        #endregion

        #region 本体アプリで必要とされるサンプルページ機能用プロパティ

        public static IEnumerable<Page> GetSamplePages()
        {
            var cycleComputerObject
                = Application.Current.Properties[global::DeviceApp.PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer.CycleComputer;
            // Reads Value.ProtocolVersion from the target cycle computer, so one must be set in
            // application properties before this is called.
            if (SamplePagesDatas == null || MustReloadXml(SamplePagesDatas.Item1, cycleComputerObject.Value.ProtocolVersion, Properties.ProtocolVersionProperties.DFRenewalCueSheetProtocolVersion))
            {
                Logger.D("Reload SamplePage : [" + SamplePagesDatas?.Item1 + "→" + cycleComputerObject.Value.ProtocolVersion + "]");
                SamplePagesDatas = new Tuple<string, List<Page>>(cycleComputerObject.Value.ProtocolVersion, PageSetManager.ReadSamplePages());
            }
            // Returns a new list so callers can reorder or filter it without touching the cache,
            // but the Page objects inside are the cached instances.
            return new List<Page>(SamplePagesDatas.Item2);
        }

        private static IList<Page> GetSamplePagesInNumerical(IList<Page> targetPages, IList<DATA_FIELD_NUMBER> numericals)
        {
            // An empty filter returns the input itself, unfiltered.
            if (numericals.Count == 0)
            {
                return targetPages;
            }

            var retPages = new List<Page>();

            foreach (var samplePage in targetPages)
            {
                foreach (var part in samplePage.NumericalParts)
                {
                    if (part.IsExist(numericals))
                    {
                        retPages.Add(samplePage);
                        // break adds each page at most once, even when several of its parts match.
                        break;
                    }
                }
            }
            return retPages;
        }

        private static IList<Page> GetSamplePagesInGraphical(IList<Page> targetPages, IList<DATA_FIELD_GRAPH> graphs)
        {
            if (graphs.Count == 0)
            {
                return targetPages;
            }

            var retPages = new List<Page>();

            foreach (var samplePage in targetPages)
            {
                foreach (var part in samplePage.GraphicalParts)
                {
                    if (part.IsExist(graphs))
                    {
                        retPages.Add(samplePage);
                        break;
                    }
                }
            }
            return retPages;
        }

        /// <summary>
        /// レイアウト、数値、グラフのうち入力されているものからページの絞込みを行います
        /// 全て入力されていない場合は全サンプルページを返します
        /// レイアウトで絞り込んだページを、入力されている数値・グラフで更に絞り込みます
        /// 数値とグラフが両方入力されていた場合は、いずれかに当てはまるページを返します
        /// </summary>
        public static List<Page> GetSamplePages(SamplePageFilterCondition condition)
        {
            // With no condition at all, the full copied sample list is returned.
            if (!condition.ExistsCondition)
            {
                return GetSamplePages() as List<Page>;
            }
            var samplePages = GetSamplePagesInLayouts(condition.Layouts).ToList();

            // When no page matches the layouts, there is nothing left to narrow.
            if (samplePages.Count == 0)
            {
                return samplePages;
            }

            if (condition.Numbers.Count == 0 && condition.Graphs.Count == 0)
            {
                return samplePages;
            }

            // Both filters run on the layout-filtered pages; each returns its input untouched when
            // its own list is empty, which is why the checks below choose which result to use.
            var numSamplePages = GetSamplePagesInNumerical(samplePages, condition.Numbers);
            var graphSamplePages = GetSamplePagesInGraphical(samplePages, condition.Graphs);

            if (condition.Graphs.Count == 0)
            {
                return new List<Page>(numSamplePages);
            }

            if (condition.Numbers.Count == 0)
            {
                return new List<Page>(graphSamplePages);
            }

            // 数値&グラフ検索時は数値・グラフのいずれかに当てはまれば表示する
            samplePages = new List<Page>(numSamplePages);

            foreach (var page in graphSamplePages)
            {
                if (!ContainsPage(samplePages, page))
                {
                    samplePages.Add(page);
                }
            }
            return samplePages;
        }

        /// <summary>
        /// サンプルページ数値＆グラフ検索用
        /// サンプルページの番号で包含関係判定を行う
        /// </summary>
        private static bool ContainsPage(IEnumerable<Page> pages, Page checkPage)
        {
            // Compares by Number, not by reference, so two page objects with the same number count
            // as one.
            return pages.Any(page => page.Number == checkPage.Number);
        }

        /// <summary>
        /// サンプルページのレイアウトでの絞込み
        /// </summary>
        /// <param name="layouts">絞り込むレイアウト。絞込みを行わない場合は空</param>
        private static IEnumerable<Page> GetSamplePagesInLayouts(IList<DATA_FIELD_LAYOUT> layouts)
        {
            // Works on a fresh copy from GetSamplePages, so the cache reload rule applies here
            // too.
            var retPages = GetSamplePages();
            if (layouts.Count == 0)
            {
                return retPages;
            }
            // Deferred: the layout test runs when the caller enumerates, which
            // GetSamplePages(condition) does at once with ToList.
            return retPages.Where(p => p.IsExist(layouts));
        }

        /// <summary>
        /// includeTraining false keeps only sets whose name contains the standard page-set marker.
        /// </summary>
        public static PageSetRoot[] GetDefaultPageSet(bool includeTraining = true)
        {
            var cycleComputerObject
                = Application.Current.Properties[global::DeviceApp.PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer.CycleComputer;
            if (DefaultPageSetsData == null || MustReloadXml(DefaultPageSetsData.Item1, cycleComputerObject.Value.ProtocolVersion, Properties.ProtocolVersionProperties.DFRenewalCueSheetProtocolVersion))
            {
                Logger.D("Reload default PageSet : [" + DefaultPageSetsData?.Item1 + "→" + cycleComputerObject.Value.ProtocolVersion + "]");
                DefaultPageSetsData = new Tuple<string, List<PageSetRoot>>(cycleComputerObject.Value.ProtocolVersion, PageSetManager.ReadDefaultPageSets());
            }
            if (!includeTraining)
            {
                // 標準ページセットのみの場合は、トレーニングページセットを除外して返す
                return DefaultPageSetsData.Item2.Where(p => p.PageSet.Name.Contains(Define.CYCLE_COMPUTER_PAGESET_FIXED)).ToArray();
            }

            // A new array on each call, but the PageSetRoot objects are shared with the cache.
            return DefaultPageSetsData.Item2.ToArray();
        }

        /// <summary>
        /// Builds a page from the first embedded resource whose name contains the default-layout
        /// prefix and "Layout{layoutNo}.xml"; layoutNo 3, for example, needs "Layout3.xml" in the
        /// name. Returns null when no resource matches or reading fails.
        /// </summary>
        public static Page GetDefaultLayout(int layoutNo, int pageNo)
        {
            try
            {
                var assembly = typeof(CycleComputerAccessor).GetTypeInfo().Assembly;

                foreach (var resourcePath in assembly.GetManifestResourceNames())
                {
                    if (resourcePath.Contains(Define.DEFAULT_LAYOUT_PREFIX)
                        && resourcePath.Contains(string.Format("Layout{0}.xml", layoutNo)))
                    {
                        using (var sr = new StreamReader(assembly.GetManifestResourceStream(resourcePath), Encoding.UTF8))
                        {
                            var xmlSerializer = new XmlSerializer(typeof(LayoutRoot));
                            var layoutRoot = xmlSerializer.Deserialize(sr) as LayoutRoot;
                            var layoutPage = layoutRoot.Layout;

                            // The new page takes the layout's type and parts, is enabled, and is
                            // numbered pageNo as text.
                            var retPage = new Page()
                            {
                                Enable = true,
                                LayoutType = layoutPage.Type,
                                Number = pageNo.ToString(),
                                Parts = layoutPage.Parts
                            };
                            return retPage;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

        #endregion

        #region プロパティ詳細表示用プロパティ

        /// <summary>
        /// 指定したデバイスIDのページセットから、指定したパーツの属性を返す
        /// </summary>
        public static PartsAttributeSet[] GetPartsAttributeSet(int pageSet, int pageIndex, int partsId, string deviceId)
        {
            // Reads from disk on every call through GetPageSets; the pageSet slot must have been
            // loaded and the page must hold a part whose ID equals partsId as text, or a null is
            // dereferenced.
            var pageSetXmls = GetPageSets(deviceId);

            // 同じIDが複数あってはいけないので、先頭の要素を取得
            var retPart = pageSetXmls[pageSet].PageSet.Pages[pageIndex].Parts.Where(p => p.ID == partsId.ToString()).FirstOrDefault();
            return retPart.PartsAttributeSets;
        }

        #endregion

        #region 本体アプリ 1行モードデータ取得に対する処理

        /// <summary>
        /// 指定したデバイスIDのページセットを保存する
        /// </summary>
        public static bool Save(PageSetRoot pageSetRoot, string deviceId, int pageSetNumber)
        {
            // Unlike SetPageSets, writes a single file without taking lockObj and without catching
            // exceptions, so IO and serialization errors reach the caller.
            string dirPath = Path.Combine(DeviceAppPath.GetDataFieldDirectory(), deviceId);

            if (!DeviceAppPath.SafeCreateDirectory(dirPath))
            {
                return false;
            }

            // DeviceId/PageSet1.xml ～
            string filePath = Path.Combine(dirPath, Define.CYCLE_COMPUTER_PAGESET[pageSetNumber] + ".xml");
            using (var sw = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                // 編集に使われるアプリで問題ないはずなのでSerializeで良い
                var namespaces = new XmlSerializerNamespaces();
                namespaces.Add(Define.NAMESPACE_XSI_KEY, Define.NAMESPACE_XSI_VALUE);

                var writer = XmlWriter.Create(sw);
                writer.WriteProcessingInstruction(Define.PROCESSING_INSTRUCTION_KEY, Define.PROCESSING_INSTRUCTION_VALUE);

                var xmlSerializer = new XmlSerializer(typeof(PageSetRoot));
                xmlSerializer.Serialize(writer, pageSetRoot, namespaces);
                return true;
            }
        }

        #endregion

        #region 特定プロトコルバージョン以前で使われていない機能用プロパティ

        /// <summary>
        /// 現在のページセットから、対応していないプロトコルバージョンで表示されない属性が
        /// 使われていないか
        /// </summary>
        public static bool IsExistLimitedDataFieldPartsInPageSet(int selectedPageSetIndex, CycleComputer.CycleComputer cycleComputer, string deviceId = null)
        {
            // Without a device ID, the default page set whose ID equals the index as text is
            // checked; with one, the saved slot at that index is read from disk.
            var targetPageSet = deviceId == null
                                    ? PageSetManager.GetDefaultPageSet(true).FirstOrDefault(defaultPageSet => defaultPageSet.PageSet.ID == (selectedPageSetIndex).ToString())
                                    : PageSetManager.GetPageSets(deviceId)[selectedPageSetIndex];
            var limitedDataFieldDatas = Define.NumericalLimitedDataFieldDataList.Concat(Define.GraphicalLimitedDataFieldDataList).ToList();
            // Only entries whose threshold version is newer than the device's protocol are
            // considered, and the first limited part found on any page ends the search with true.
            foreach (var limitedDataFieldData in limitedDataFieldDatas)
            {
                if (cycleComputer.HasOlderdProtocolVersionThan(limitedDataFieldData.LimitedProtocolVersionThreshold))
                {
                    foreach (var targetPage in targetPageSet.PageSet.Pages)
                    {
                        if (IsExistLimitedPartInPage(targetPage, limitedDataFieldData.LimitedCellSize,
                                                     limitedDataFieldData.LimitedPartsAttributeSet))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 指定したプロトコルバージョン以前で未対応の項目が存在しないか
        /// </summary>
        public static bool IsExistLimitedDataFieldPartsInPage(Page targetPage, CycleComputer.CycleComputer cycleComputer)
        {
            // Same test as the page-set version, applied to one page.
            var limitedDataFieldDatas = Define.NumericalLimitedDataFieldDataList.Concat(Define.GraphicalLimitedDataFieldDataList).ToList();
            foreach (var limitedDataFieldData in limitedDataFieldDatas)
            {
                if (cycleComputer.HasOlderdProtocolVersionThan(limitedDataFieldData.LimitedProtocolVersionThreshold)
                    && IsExistLimitedPartInPage(targetPage, limitedDataFieldData.LimitedCellSize,
                                                limitedDataFieldData.LimitedPartsAttributeSet))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool IsExistLimitedPartInPage(Page targetPage, DataFieldLayoutCellSize targetCellSize, PartsAttributeSet[] limitedPartAttributeSet)
        {
            // Only parts placed in cells of the given size are inspected.
            IList<int> targetCellIds = GetCellIdListFromLayoutByCellSize(targetPage.LayoutType, targetCellSize);
            // Part IDs are parsed as integers to match cell IDs, so each part ID must be numeric.
            IEnumerable<Part> targetParts = targetPage.Parts.Where(part => targetCellIds.Contains(int.Parse(part.ID)));

            var hasLimitedPartAttributeSet = false;
            // With an empty limited set, All is true, so any part in a target cell counts as
            // limited.
            foreach (var targetPart in targetParts)
            {
                // A part is limited only when it carries every attribute of the limited set.
                hasLimitedPartAttributeSet = limitedPartAttributeSet.All(limitedAttribute =>
                    targetPart.PartsAttributeSets.Any(at => at.Name == limitedAttribute.Name
                                                         && at.Value == limitedAttribute.Value));

                if (hasLimitedPartAttributeSet)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 指定したレイアウトから、指定したセルサイズ(0列、1列、...、ALL)の対象となるセルのIDリストを取得する
        /// </summary>
        /// <param name="layoutType">対象のレイアウトタイプ(NN)</param>
        /// <param name="targetSize">取得したいセルサイズ。ALLの場合は全セルのIDを取得する</param>
        /// <returns>セルのIDリスト</returns>
        private static IList<int> GetCellIdListFromLayoutByCellSize(string layoutType, DataFieldLayoutCellSize targetSize)
        {
            try
            {
                // The layout type is formatted to two digits, so "7" becomes LayoutType07, and
                // that class in DeviceApp.View.DataFieldLayouts is then created by reflection.
                var layoutTypeName = "LayoutType" + string.Format("{0:00}", int.Parse(layoutType));

                // Type.GetType with a namespace-qualified name but no assembly name searches only
                // the calling assembly and mscorlib.
                var loutTypeObj = Activator.CreateInstance(Type.GetType("DeviceApp.View.DataFieldLayouts." + layoutTypeName))
                    as LayoutTypeBase;
                return loutTypeObj
                    .Cells
                    .Where(cell => targetSize == DataFieldLayoutCellSize.ALL || cell.CellSize == targetSize)
                    .Select(cell => cell.CellId)
                    .ToList();
            }
            catch (Exception ex)
            {
                // Any failure, such as a non-numeric type or no matching class, yields an empty
                // list, so no parts are inspected and the caller finds no limited part.
                Logger.E(ex);
                return new List<int>();
            }
        }

        #endregion
    }

    /// <summary>
    /// Filter for GetSamplePages; an empty list in any property means that criterion is not
    /// applied.
    /// </summary>
    public class SamplePageFilterCondition
    {
        public SamplePageFilterCondition()
        {
            this.Layouts = new List<DATA_FIELD_LAYOUT>();
            this.Numbers = new List<DATA_FIELD_NUMBER>();
            this.Graphs = new List<DATA_FIELD_GRAPH>();
        }

        public IList<DATA_FIELD_LAYOUT> Layouts { get; set; }
        public IList<DATA_FIELD_NUMBER> Numbers { get; set; }
        public IList<DATA_FIELD_GRAPH> Graphs { get; set; }

        /// <summary>
        /// True when at least one of the three lists has entries.
        /// </summary>
        public bool ExistsCondition { get => this.Layouts.Count != 0 || this.Numbers.Count != 0 || this.Graphs.Count != 0; }

        /// <summary>
        /// Copies each list, so edits to the copy's lists leave this instance's lists unchanged.
        /// </summary>
        public SamplePageFilterCondition Copy()
        {
            return new SamplePageFilterCondition()
            {
                Layouts = new List<DATA_FIELD_LAYOUT>(this.Layouts),
                Numbers = new List<DATA_FIELD_NUMBER>(this.Numbers),
                Graphs = new List<DATA_FIELD_GRAPH>(this.Graphs)
            };
        }
    }
}

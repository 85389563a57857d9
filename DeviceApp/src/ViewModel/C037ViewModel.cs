/*
 * Lets the user pick which graph one graphical cell of a page shows, and writes each pick at once
 * through cycleComputer.CretePageSetConfig().SetPageSet. The constructor reads the target device,
 * page set, page, cell and allowed view type from Application.Current.Properties, takes a snapshot
 * of the page set for Cancel, and builds a tree of graph options whose top-level rows fill the
 * flat ItemsList. The view must assign ScrollTo and ListViewSelectedItemNull and then call
 * OnAttachView, which disables rows the cell or device cannot take and then expands, checks and
 * scrolls to the cell's stored GraphType. Taps on parent rows insert or remove descendants in
 * ItemsList. A tap on a leaf rebuilds the cell's PartsAttributeSet array from the chosen row and
 * writes the whole page set through UpdateSettingsAsync. Cancel writes the snapshot back before
 * leaving; Completion leaves without writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Model.DataField;
using DeviceApp.Properties;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.DataFieldLayouts;
using DeviceApp.ViewModel.Types;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// Keeps a tree of DataFieldSettingsGraphItemData rows linked through Parent and ChildList,
    /// plus the flat ItemsList that shows the opened part of it. Every descendant carries its
    /// top-level row's DataFieldsType, so a type string alone names a branch.
    /// </summary>
    public class C037ViewModel
    {
        /// <summary>
        /// Navigation of the hosting page: Cancel and Completion pop through it, and the Course
        /// replacement prompt is shown on the first page of its ModalStack.
        /// </summary>
        INavigation navigation;
        /// <summary>
        /// Runs Cancel, which writes back the page set snapshot taken in the constructor before
        /// leaving.
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Runs Completion, which leaves without writing, because every accepted tap has already
        /// been written.
        /// </summary>
        public ICommand CompletionCommand { get; }

        /// <summary>
        /// Flat list bound to the list view. BuildData fills it with the top-level rows and a
        /// trailing separator, and expansion inserts descendants directly after their parent, so
        /// its order is a depth-first walk of the opened part of the tree. The index arithmetic in
        /// SetCurrentGraphItemAndChecked and OnListItemTapped depends on that order.
        /// </summary>
        public RangeObservableCollection<DataFieldSettingsGraphItemData> ItemsList { get; set; }

        /// <summary>
        /// Receives the tapped row as its parameter and passes it to OnListItemTapped.
        /// </summary>
        public ICommand ListItemTappedCommand { get; set; }

        /// <summary>
        /// Assigned by the view to scroll the list to a row. SetCurrentGraphItemAndChecked and
        /// OnListItemTapped invoke it without a null check, so it must be set before OnAttachView
        /// or any tap.
        /// </summary>
        public Action<object, ScrollToPosition, bool> ScrollTo { get; set; }
        /// <summary>
        /// Assigned by the view to clear the list's selected item. It is invoked first on every
        /// tap, with no null check.
        /// </summary>
        public Action ListViewSelectedItemNull { get; set; }

        /// <summary>
        /// Top-level rows in display order, filled once by BuildData and copied into ItemsList;
        /// PedalingChart is added first, which puts it at position 0 of ItemsList.
        /// </summary>
        private List<DataFieldSettingsGraphItemData> definitionList = new List<DataFieldSettingsGraphItemData>();
        /// <summary>
        /// Scale written with any Course selection. It starts as SCALE_4 and is replaced by the
        /// cell's stored Scale when OnAttachView finds the cell already showing Course, so choosing
        /// another Course row keeps that scale; if the stored set has no Scale, the field becomes
        /// the empty string.
        /// </summary>
        string DefaultCourseScale = "SCALE_4";

        /// <summary>
        /// Index into the list from PageSetManager.GetPageSets, and the page-set argument of
        /// SetPageSet.
        /// </summary>
        private readonly int currentPageSet;
        /// <summary>
        /// Zero-based index into PageSet.Pages; SetPageSet receives this value plus one.
        /// </summary>
        private readonly int currentPageIndex;
        /// <summary>
        /// ID of the cell being edited; parts hold IDs as strings, so comparisons use
        /// currentPartsId.ToString().
        /// </summary>
        private readonly int currentPartsId;
        /// <summary>
        /// OnAttachView compares this with G and SC, and DisableLimitedDataFields compares it with
        /// a limited entry's cell size converted by ToAllowViewType.
        /// </summary>
        private readonly string cellAllowViewType;
        /// <summary>
        /// Target device: its DeviceID keys every PageSetManager lookup, its protocol version
        /// drives the CueSheet and limited-row rules, and CretePageSetConfig performs every write.
        /// </summary>
        private readonly CycleComputer cycleComputer;
        /// <summary>
        /// Read only by BuildData, for the UNIT_TYPE that chooses kilometre or mile labels for
        /// Profile.
        /// </summary>
        private readonly SystemConfig1 config1;
        /// <summary>
        /// Row currently selected for this cell: a leaf, or a top-level row with OnlyTop.
        /// SetCurrentGraphItemAndChecked sets it on attach and each accepted leaf tap replaces it.
        /// CreateSelectedItemPartsAttributeSet and the change checks in OnListItemTapped read it.
        /// It stays null when the stored attributes have no GraphType.
        /// </summary>
        private DataFieldSettingsGraphItemData currentItem;
        /// <summary>
        /// Written back whole by RestoreDataFields when the user cancels.
        /// </summary>
        private readonly PageSetRoot OriginalPageSetRoot;

        /// <summary>
        /// Wires the three commands, reads the editing target, lets CheckOriginalPartsAttributeSets
        /// convert the cell, takes the page set snapshot and builds the option tree. ItemsList
        /// stays null until BuildData runs at the end.
        /// </summary>
        public C037ViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            CancelCommand = new Command(() => Cancel());
            CompletionCommand = new Command(() => Completion());
            ListItemTappedCommand = new Command((object sender) => OnListItemTapped(sender));
            // The index entries are stored as strings and parsed; int.Parse throws
            // ArgumentNullException for a missing entry and FormatException for non-numeric text,
            // so every entry must be set before this view model is created.
            cycleComputer = (Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer);
            currentPageSet = int.Parse(Application.Current.Properties[PropertiesKey.CustomPageSetIndex] as string);
            currentPageIndex = int.Parse(Application.Current.Properties[PropertiesKey.CustomPageIndex] as string);
            currentPartsId = int.Parse(Application.Current.Properties[PropertiesKey.CustomPageCellId] as string);
            cellAllowViewType = Application.Current.Properties[PropertiesKey.AllowViewType] as string;

            // Must come after the fields above are read, since it uses currentPageSet,
            // currentPageIndex, currentPartsId and cycleComputer. As an async void method it is
            // not awaited: only its code up to the first await that does not finish synchronously
            // runs before the constructor continues.
            CheckOriginalPartsAttributeSets();

            // Snapshot indexed by the same currentPageSet that every later write uses.
            OriginalPageSetRoot = PageSetManager.GetPageSets(cycleComputer.DeviceID)[currentPageSet];
            // Must exist before BuildData, which reads its unit type.
            config1 = cycleComputer.CreateSystemConfig1();
            // Creates ItemsList; OnAttachView and all tap handling expect it to be non-null.
            BuildData();
        }

        /// <summary>
        /// Scans the cell's stored attribute sets and, on the first one named NdataType in any
        /// letter case, replaces the whole array with a PedalingChart, LEFT, VECTOR_POWER selection
        /// and writes it. Cells without such an attribute are left untouched. The replacement uses
        /// the names and value format that CreateSelectedItemPartsAttributeSet produces, so
        /// SetCurrentGraphItemAndChecked can later find the leaf: VECTOR_POWER splits into VECTOR
        /// and POWER.
        /// </summary>
        private async void CheckOriginalPartsAttributeSets()
        {
            foreach (var set in PageSetManager.GetPartsAttributeSet(currentPageSet, currentPageIndex, currentPartsId, cycleComputer.DeviceID))
            {
                // Case-insensitive here, unlike the exact name matches in
                // GetSpecificAttributeValue.
                if (string.Equals(set.Name, "NdataType", StringComparison.OrdinalIgnoreCase))
                {
                    await UpdateSettingsAsync(new[] {
                        new PartsAttributeSet() { Name = "GraphType", Value = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.PedalingChart) },
                        new PartsAttributeSet() { Name = "side", Value = "LEFT" },
                        new PartsAttributeSet() { Name = "type", Value = "VECTOR_POWER" }
                    });
                    // Stops after one write even if more attributes match.
                    break;
                }
            }
        }

        /// <summary>
        /// Pops this page through NavigationU with an indicator. The callback first restores the
        /// page set and then removes the navigation entry second from the top as the stack stands
        /// when the callback runs.
        /// </summary>
        async void Cancel()
        {
            await NavigationU.SafePopAsyncWithIndicator(navigation, typeof(C037), async() =>
            {
                // Awaited before the removal, so the restoring SetPageSet call has completed
                // before the stack is changed.
                await RestoreDataFields();
                // Count - 2 is the entry just below the top of the stack at that moment.
                navigation.RemovePage(navigation.NavigationStack[navigation.NavigationStack.Count - 2]);
            });
        }

        /// <summary>
        /// Undoes every write made while this page was open by sending the whole
        /// OriginalPageSetRoot in one SetPageSet call.
        /// </summary>
        async Task RestoreDataFields()
        {
            // SetPageSet takes the page number one above the zero-based currentPageIndex;
            // UpdateSettingsAsync uses the same +1, so both address the same page.
            await cycleComputer.CretePageSetConfig().SetPageSet(OriginalPageSetRoot, currentPageSet, currentPageIndex + 1);
        }

        /// <summary>
        /// Leaves without writing, since each accepted tap has already written its selection. Like
        /// Cancel it removes the entry second from the top of the stack, but with no indicator and
        /// no restore.
        /// </summary>
        async void Completion()
        {
            await NavigationU.SafePopAsync(navigation, typeof(C037), () =>
            {
                // Returns a completed task because nothing in this callback is asynchronous.
                navigation.RemovePage(navigation.NavigationStack[navigation.NavigationStack.Count - 2]);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Called by the view once ScrollTo and ListViewSelectedItemNull are assigned. It disables
        /// rows the cell type cannot take, then rows limited by the device's protocol version, and
        /// last expands, checks and scrolls to the stored selection.
        /// </summary>
        public void OnAttachView()
        {
            // Read from PageSetManager on each call; it supplies the GraphType and options that
            // SetCurrentGraphItemAndChecked looks up.
            var partsAttributeSets = PageSetManager.GetPartsAttributeSet(currentPageSet, currentPageIndex,
                currentPartsId, cycleComputer.DeviceID);


            // For G cells the Course, LiveSegment and LapList rows become untappable; for SC cells
            // only LiveSegment and LapList. Any other value leaves all rows tappable at this step.
            if (cellAllowViewType == "G")
            {
                // On the first attach ItemsList holds only the rows BuildData added, so only
                // top-level rows are changed here; their children cannot be opened by a tap
                // because a disabled parent's tap returns early.
                foreach (var a in ItemsList)
                {
                    if (string.Equals(a.DataFieldsType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Course), StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(a.DataFieldsType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LiveSegment), StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(a.DataFieldsType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LapList), StringComparison.OrdinalIgnoreCase))
                    {
                        // A tap on such a row returns at once in OnListItemTapped.
                        a.IsEnableTapped = false;
                    }
                }
            }
            else if (cellAllowViewType == "SC")
            {
                // Same rule as for G, with Course left tappable.
                foreach (var a in ItemsList)
                {
                    if (string.Equals(a.DataFieldsType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LiveSegment), StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(a.DataFieldsType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LapList), StringComparison.OrdinalIgnoreCase))
                    {
                        a.IsEnableTapped = false;
                    }
                }

            }

            // Runs before SetCurrentGraphItemAndChecked; it walks ChildList from the top-level
            // rows, so it reaches rows that are not yet in ItemsList.
            DisableLimitedDataFields();

            // Checks and expands the stored selection even when its rows were just disabled, since
            // IsChecked and IsOpened are set whatever IsEnableTapped is.
            SetCurrentGraphItemAndChecked(partsAttributeSets);
        }

        /// <summary>
        /// Returns the Value of the first attribute whose Name equals key exactly, or string.Empty
        /// when none does. Example: with GraphType and side=LEFT stored, side gives LEFT while Side
        /// gives the empty string, because the comparison is case-sensitive.
        /// </summary>
        string GetSpecificAttributeValue(PartsAttributeSet[] partsAttributeSets, string key)
        {
            foreach (var a in partsAttributeSets)
            {
                if (a.Name == key)
                {
                    return a.Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the position of the first row whose DataFieldsType equals graphType exactly, or
        /// -1. Because SetParent copies the type to every descendant and descendants are always
        /// inserted after their parent, the first match is the top-level row.
        /// </summary>
        int IndexOfItemsList(string graphType)
        {
            var index = 0;
            foreach (var a in ItemsList)
            {
                if (a.DataFieldsType == graphType)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Flags the row and every ancestor as opened, matching the rows
        /// SetCurrentGraphItemAndChecked has inserted. Once the selection moves elsewhere and those
        /// parents are no longer checked, a tap on one of them collapses it instead of inserting a
        /// second copy of its children.
        /// </summary>
        void ApplyAllOpened(DataFieldSettingsGraphItemData targetItem)
        {
            targetItem.IsOpened = true;
            if (targetItem.Parent != null)
            {
                ApplyAllOpened(targetItem.Parent);
            }
        }

        /// <summary>
        /// Takes a PedalingChart leaf and returns the position of its parent, the mode-and-side
        /// row, among the second-level rows under PedalingChart. Example: a leaf under TORQUE with
        /// Value2nd LEFT gives 3, after the three VECTOR rows. If no row matches, it returns the
        /// child count.
        /// </summary>
        int IndexOfPedalingChart2ndLevel(DataFieldSettingsGraphItemData paramItem)
        {
            //PedalingChartの子リストの中で、親（リスト種別）に該当するindexを取得
            var index = 0;
            foreach (var a in paramItem.Parent.Parent.ChildList)
            {
                // Second-level PedalingChart rows are unique only by the pair of mode and side, so
                // both are compared.
                if (a.Value == paramItem.Parent.Value && a.Value2nd == paramItem.Parent.Value2nd)
                {
                    break;
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// Reads the stored GraphType, finds the matching row with FindItemData, inserts the rows
        /// above it so it becomes visible, then opens and checks its path, stores it as currentItem
        /// and scrolls to its top-level row. FindItemData is called before any insertion in every
        /// branch, which its search relies on.
        /// </summary>
        private void SetCurrentGraphItemAndChecked(PartsAttributeSet[] partsAttributeSets)
        {
            string graphType = null;

            //現在設定されているGraphTypeを取得
            foreach (var a in partsAttributeSets)
            {
                // Only the first GraphType entry is used.
                if (a.Name == "GraphType")
                {
                    graphType = a.Value;
                    break;
                }
            }
            // With no GraphType nothing is expanded or checked, no scroll happens and currentItem
            // stays null.
            if (graphType == null)
            {
                return;
            }

            DataFieldSettingsGraphItemData foundItem = null;

            //PedalingChart(ペダリングチャート)
            if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.PedalingChart))
            {
                // side is matched against a second-level row's Value2nd, and type is split into
                // mode and DataType by FindItemData.
                string side = GetSpecificAttributeValue(partsAttributeSets, "side");
                string type = GetSpecificAttributeValue(partsAttributeSets, "type");

                // type is passed as option1 and side as option2.
                foundItem = FindItemData(graphType, type, side);

                // Inserts all six second-level rows right after the PedalingChart row.
                ItemsList.InsertRange(IndexOfItemsList(graphType) + 1, foundItem.Parent.Parent.ChildList);

                // ２つの親が子供のviewmodelを持つ
                var index = IndexOfPedalingChart2ndLevel(foundItem);
                // The leaf's parent sits at ItemsList position index + 1, because PedalingChart is
                // at position 0 and its second-level rows start at 1; its leaves therefore go at
                // index + 2. Example: VECTOR_POWER on LEFT gives index 0, so the six rows fill 1
                // to 6 and the eight leaves fill 2 to 9. This holds only while PedalingChart is
                // the first row BuildData adds.
                ItemsList.InsertRange(index + 2, foundItem.Parent.ChildList);
            }

            //GearChart(ギアチャート)
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.GearChart))
            {
                // GearChart stores one option, GearPosition, matched against the Value of its
                // child rows.
                string gearPos = GetSpecificAttributeValue(partsAttributeSets, "GearPosition");
                foundItem = FindItemData(graphType, gearPos, "");

                ItemsList.InsertRange(IndexOfItemsList(graphType) + 1, foundItem.Parent.ChildList);
            }

            //Training(トレーニング)
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Training))
            {
                // Training stores its window under Time, such as 5MIN, matched the same way.
                string trainingTime = GetSpecificAttributeValue(partsAttributeSets, "Time");
                foundItem = FindItemData(graphType, trainingTime, "");

                ItemsList.InsertRange(IndexOfItemsList(graphType) + 1, foundItem.Parent.ChildList);
            }

            //Course(コース)
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Course))
            {
                // Course stores two flags that together pick one of four rows, matched on Value
                // and Value2nd.
                string courseEnabled = GetSpecificAttributeValue(partsAttributeSets, "CourseEnabled");
                string showHistory = GetSpecificAttributeValue(partsAttributeSets, "ShowHistory");
                var courseScale = GetSpecificAttributeValue(partsAttributeSets, "Scale");
                // Kept so that writing any Course row later sends back the scale the cell already
                // had.
                DefaultCourseScale = courseScale;
                foundItem = FindItemData(graphType, courseEnabled, showHistory);

                ItemsList.InsertRange(IndexOfItemsList(graphType) + 1, foundItem.Parent.ChildList);
            }

            //Profile(プロファイル)
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Profile))
            {
                // Profile stores its range under Distance, always in the km form used by the row
                // values.
                string distance = GetSpecificAttributeValue(partsAttributeSets, "Distance");
                foundItem = FindItemData(graphType, distance, "");

                ItemsList.InsertRange(IndexOfItemsList(graphType) + 1, foundItem.Parent.ChildList);
            }

            //Partner(パートナー)
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Partner))
            {
                // Partner stores PARTNER_1 to PARTNER_3 under Partner.
                string partner = GetSpecificAttributeValue(partsAttributeSets, "Partner");
                foundItem = FindItemData(graphType, partner, "");

                ItemsList.InsertRange(IndexOfItemsList(graphType) + 1, foundItem.Parent.ChildList);
            }

            //CueSheet(キューシート)
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.CueSheet))
            {
                // CueSheet stores its filter under DisplayType.
                string cueType = GetSpecificAttributeValue(partsAttributeSets, "DisplayType");

                // CreateSelectedItemPartsAttributeSet writes no DisplayType for devices older than
                // the cue-sheet threshold, so for them an empty value is read as the ALL row.
                if (cycleComputer.HasOlderdProtocolVersionThan(ProtocolVersionProperties.DFRenewalCueSheetProtocolVersion) && cueType == "")
                {
                    cueType = "ALL";
                }

                foundItem = FindItemData(graphType, cueType, "");

                ItemsList.InsertRange(IndexOfItemsList(graphType) + 1, foundItem.Parent.ChildList);
            }

            // LiveSegment : ST-002 ライブセグメント項目
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LiveSegment))
            {
                // LiveSegment stores KOM or PR under Target; the KOM row's label changes with
                // rider gender but its Value does not.
                string target = GetSpecificAttributeValue(partsAttributeSets, "Target");
                foundItem = FindItemData(graphType, target, "");

                ItemsList.InsertRange(IndexOfItemsList(graphType) + 1, foundItem.Parent.ChildList);
            }

            // LapList
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LapList))
            {
                // Read under the name HideRestLap, the same name
                // CreateSelectedItemPartsAttributeSet writes.
                string hideResetLap = GetSpecificAttributeValue(partsAttributeSets, "HideRestLap");
                string displayType = GetSpecificAttributeValue(partsAttributeSets, "DisplayType");
                // DisplayType picks the second-level row and HideRestLap the leaf under it.
                foundItem = FindItemData(graphType, displayType, hideResetLap);

                // Inserts the four display-type rows right after the LapList row.
                ItemsList.InsertRange(IndexOfItemsList(graphType) + 1, foundItem.Parent.Parent.ChildList);

                // Position of the chosen display-type row among those four, found by object
                // identity with IndexOf.
                var index = foundItem.Parent.Parent.ChildList.IndexOf(foundItem.Parent);
                // The parent sits at LapList's position + index + 1, so its leaves go one further.
                // Example: LapList at p with HR stored: HR has index 2 and sits at p + 3, and its
                // two leaves are inserted at p + 4 and p + 5.
                ItemsList.InsertRange(IndexOfItemsList(graphType) + index + 2, foundItem.Parent.ChildList);
            }
            else
            {
                // Types without options, such as TSS or CdA, are matched by type alone, which
                // returns the top-level row itself.
                foundItem = FindItemData(graphType);
            }

            // Opens the path from the found row up to its top-level row; the found row is flagged
            // too.
            ApplyAllOpened(foundItem);
            // Clears every check, then checks the found row and all its ancestors.
            ApplyAllChecked(foundItem);
            currentItem = foundItem;

            // Scrolls to the top-level row of the stored type rather than to the leaf, placing it
            // at the start of the visible list.
            ScrollTo(ItemsList[IndexOfItemsList(graphType)], ScrollToPosition.Start, true);
        }

        /// <summary>
        /// Makes the target's path the only checked one: every row in ItemsList and all their
        /// descendants, shown or not, are unchecked, then the target and its ancestors are checked.
        /// Because checked rows ignore taps, this also stops the selected path's parents from being
        /// collapsed.
        /// </summary>
        void ApplyAllChecked(DataFieldSettingsGraphItemData targetItem)
        {
            foreach (var a in ItemsList)
            {
                CheckOff(a);
            }

            DoApplyAllChecked(targetItem);
        }

        /// <summary>
        /// Walks from the row to the root through Parent, checking each.
        /// </summary>
        void DoApplyAllChecked(DataFieldSettingsGraphItemData targetItem)
        {
            targetItem.IsChecked = true;
            if (targetItem.Parent != null)
            {
                DoApplyAllChecked(targetItem.Parent);
            }
        }

        /// <summary>
        /// Finds the row for a stored selection. It scans ItemsList for rows of graphType: with
        /// both options empty it returns the first, otherwise it keeps the last one and searches
        /// that row's ChildList with rules per type, returning null when nothing matches. The
        /// per-type search expects that last row to be the top-level row, so its children must not
        /// be in ItemsList yet; SetCurrentGraphItemAndChecked calls it before inserting any.
        /// </summary>
        DataFieldSettingsGraphItemData FindItemData(string graphType, string option1 = "", string option2 = "")
        {
            DataFieldSettingsGraphItemData minimumMatchItem = null;

            // Rows of an already expanded branch share the type, so a later match would replace
            // the top-level row in minimumMatchItem.
            foreach (var a in ItemsList)
            {
                if (a.DataFieldsType == graphType)
                {
                    minimumMatchItem = a;

                    if (option1 == "" && option2 == "")
                    {
                        return a;  // option1、option2が空の場合は、graphTypeに一致した時点で対象アイテムを返す
                    }
                }
            }

            // No row of this type is in ItemsList.
            if (minimumMatchItem == null)
            {
                return null;
            }

            //PedalingChart(ペダリングチャート)：特殊なため独自の判定を行う
            if (string.Equals(graphType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.PedalingChart), StringComparison.OrdinalIgnoreCase))
            {
                // option1 holds the mode and the DataType joined by an underscore, and any value
                // without VECTOR counts as TORQUE. Example: TORQUE_EFFI_3SEC gives TORQUE and
                // EFFI_3SEC; with side RIGHT the search picks the TORQUE RIGHT row and then its
                // EFFI_3SEC leaf.
                var innerGraphType = option1.Contains("VECTOR") ? "VECTOR" : "TORQUE";
                // Removes the mode and its underscore, leaving for example POWER_10SEC from
                // VECTOR_POWER_10SEC.
                var displayType = option1.Replace(innerGraphType + "_", "");
                var sideType = option2;

                // The first level matches the mode on Value and the side on Value2nd; the second
                // level matches the DataType on Value.
                foreach (var a in minimumMatchItem.ChildList)
                {
                    if (innerGraphType == a.Value && sideType == a.Value2nd)
                    {
                        foreach (var b in a.ChildList)
                        {
                            if (b.Value == displayType)
                            {
                                return b;
                            }
                        }
                    }
                }
                return null;
            }

            //GearChart(ギアチャート)
            else if (string.Equals(graphType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.GearChart), StringComparison.OrdinalIgnoreCase))
            {
                // Single-level types return the direct child whose Value equals option1.
                var gearPos = option1;

                foreach (var a in minimumMatchItem.ChildList)
                {
                    if (gearPos == a.Value)
                    {
                        return a;
                    }
                }

                return null;
            }

            //Training(トレーニング)
            else if (string.Equals(graphType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Training), StringComparison.OrdinalIgnoreCase))
            {
                // Value is a time window such as 20MIN.
                var trainingTime = option1;

                foreach (var a in minimumMatchItem.ChildList)
                {
                    if (trainingTime == a.Value)
                    {
                        return a;
                    }
                }

                return null;
            }

            //Course(コース)
            else if (string.Equals(graphType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Course), StringComparison.OrdinalIgnoreCase))
            {
                // Both flags must match: CourseEnabled on Value and ShowHistory on Value2nd.
                // Example: 1 and 0 pick the second of the four rows.
                var courseEnabled = option1;
                var historyEnabled = option2;

                foreach (var a in minimumMatchItem.ChildList)
                {
                    if (courseEnabled == a.Value && historyEnabled == a.Value2nd)
                    {
                        return a;
                    }
                }

                return null;
            }

            //Profile(プロファイル)
            else if (string.Equals(graphType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Profile), StringComparison.OrdinalIgnoreCase))
            {
                // Matched against stored values such as 50km, never against the displayed label.
                var distance = option1;

                foreach (var a in minimumMatchItem.ChildList)
                {
                    if (distance == a.Value)
                    {
                        return a;
                    }
                }

                return null;
            }

            //Partner(パートナー)
            else if (string.Equals(graphType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Partner), StringComparison.OrdinalIgnoreCase))
            {
                var partner = option1;

                foreach (var a in minimumMatchItem.ChildList)
                {
                    if (partner == a.Value)
                    {
                        return a;
                    }
                }

                return null;
            }

            //CueSheet(キューシート)
            else if (string.Equals(graphType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.CueSheet), StringComparison.OrdinalIgnoreCase))
            {
                // With the old-protocol default applied by the caller, an empty DisplayType
                // arrives here as ALL.
                var cueType = option1;
                foreach (var a in minimumMatchItem.ChildList)
                {
                    if (cueType == a.Value)
                    {
                        return a;
                    }
                }

                return null;
            }

            // LiveSegment : ST-002 ライブセグメント項目
            else if (string.Equals(graphType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LiveSegment), StringComparison.OrdinalIgnoreCase))
            {
                // Target is KOM or PR.
                var target = option1;
                foreach (var a in minimumMatchItem.ChildList)
                {
                    if (target == a.Value)
                    {
                        return a;
                    }
                }

                return null;
            }

            // LapList
            else if (string.Equals(graphType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LapList), StringComparison.OrdinalIgnoreCase))
            {
                // Two levels, as for PedalingChart: option1 picks the display-type row and option2
                // the HideRestLap leaf beneath it. Example: NP and 1 return the first leaf under
                // the NP row.
                var displayType = option1;
                var hideResetLap = option2;
                foreach (var a in minimumMatchItem.ChildList)
                {
                    if (displayType == a.Value)
                    {
                        foreach(var b in a.ChildList)
                        {
                            if(hideResetLap == b.Value)
                            {
                                return b;
                            }
                        }
                    }
                }

                return null;
            }


            // A graph type with no branch above and a non-empty option gets no match.
            return null;
        }

        /// <summary>
        /// Tells whether a tapped PedalingChart leaf differs from the current selection. A
        /// different DataFieldsType counts as a change before any Parent is read; otherwise the
        /// parents' mode and side and the leaves' DataType are all compared, so the same DataType
        /// under another side or mode is a change. When the types are equal both rows must be
        /// leaves under a second-level row.
        /// </summary>
        bool ChangedPedaingChart(DataFieldSettingsGraphItemData selectedItem)
        {
            var currentGraphType = currentItem.DataFieldsType;
            var selectedGraphType = selectedItem.DataFieldsType;

            if (currentGraphType != selectedGraphType)
            {
                return true;
            }

            // Parent.Value is the mode, the leaf's Value is the DataType and Parent.Value2nd is
            // the side.
            var currentValue = currentItem.Parent.Value;
            var currentValue2nd = currentItem.Value;
            var currentValue3rd = currentItem.Parent.Value2nd;

            var selectedValue = selectedItem.Parent.Value;
            var selectedValue2nd = selectedItem.Value;
            var selectedValue3rd = selectedItem.Parent.Value2nd;

            if (currentValue != selectedValue || currentValue2nd != selectedValue2nd || currentValue3rd != selectedValue3rd)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles every row tap. Disabled and checked rows are ignored, and parent rows toggle
        /// between expanded and collapsed. A leaf or OnlyTop row that differs from currentItem
        /// becomes the new selection: the check marks move, the cell's attributes are rebuilt and
        /// the page set is written at once; choosing Course may first ask to take Course from
        /// another cell on the same page.
        /// </summary>
        async void OnListItemTapped(object sender)
        {
            // Runs before any check, so even an ignored tap leaves no row selected.
            ListViewSelectedItemNull();

            var item = sender as DataFieldSettingsGraphItemData;
            // Position of the tapped row, used to insert or remove its children directly after it.
            var itemIndex = ItemsList.IndexOf(sender as DataFieldSettingsGraphItemData);

            // Rows disabled by OnAttachView or DisableLimitedDataFields.
            if (!item.IsEnableTapped)
            {
                return;
            }

            // Checked rows are the current selection and its ancestors, so re-tapping the
            // selection writes nothing and its opened parents cannot be collapsed.
            if (item.IsChecked)
            {
                return;
            }

            // Parent rows never change the selection; they only expand or collapse.
            if (item.ItemType == ItemType.Parent)
            {
                // Inserts only the direct children; deeper levels appear when those children are
                // tapped in turn.
                if (!item.IsOpened)
                {
                    var tempList = new RangeObservableCollection<DataFieldSettingsGraphItemData>();
                    foreach (var a in item.ChildList)
                    {
                        tempList.Add(a);
                    }
                    // Children go directly after the parent, keeping ItemsList in tree order.
                    ItemsList.InsertRange(itemIndex + 1, tempList);

                    // Scrolls the parent to the start of the list so its new children follow it in
                    // view.
                    ScrollTo(item, ScrollToPosition.Start, true);
                }
                else
                {
                    // Collapsing removes the parent's visible subtree. CountNodeChild counts the
                    // parent plus every shown descendant, descending only into opened nodes, and
                    // collects those descendants. Example: LapList with HR opened counts 1 + 4 + 2
                    // = 7, so the 6 rows after LapList are removed.
                    var count = 0;
                    var opendChildList = new List<DataFieldSettingsGraphItemData>();
                    // count and the list are both filled in one recursive walk.
                    CountNodeChild(item, ref count, opendChildList);
                    //閉じるチャイルドの開閉フラグをオフ
                    foreach (var a in opendChildList)
                    {
                        // Closed so that reopening this parent shows only its direct children,
                        // matching what the expand branch inserts.
                        a.IsOpened = false;
                    }
                    // count includes the parent itself, hence count - 1.
                    ItemsList.RemoveAtRange(itemIndex + 1, count - 1);
                }
                // Flipped after either branch, so the flag matches whether children are shown.
                item.IsOpened = !item.IsOpened;
            }
            else
            {
                // DFが排他選択であるかを判定
                
                var isNecessaryConfirmation = false;

                // 同一階層であるか、PedalingChartのように、最上位階層と最下位階層が同じ場合を除き、確認を不要とする。
                if (item.OnlyTop)
                {
                    // Rows with OnlyTop have no options, so only a change of graph type counts.
                    isNecessaryConfirmation = (currentItem.DataFieldsType != item.DataFieldsType);
                }
                else if (string.Equals(item.DataFieldsType, DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.PedalingChart)))
                {
                    // PedalingChart leaves repeat the same Value under every mode and side, so
                    // comparing the leaf alone would miss a change of parent.
                    isNecessaryConfirmation = ChangedPedaingChart(item);
                }
                else
                {
                    // Other leaves compare only Value and Value2nd with currentItem;
                    // DataFieldsType is not part of this comparison.
                    isNecessaryConfirmation = !CompareItemValue(item, currentItem);
                }


                // A tap that leaves the selection unchanged ends here without writing.
                if (isNecessaryConfirmation)
                {
                    // Loaded here and passed on to UpdateSettingsAsync, so an exchange made on
                    // another cell and this cell's new attributes go out in the same SetPageSet
                    // call.
                    var pageSets = PageSetManager.GetPageSets(cycleComputer.DeviceID);
                    // This local shadows the field of the same name; the index comes from the
                    // field through this.
                    var currentPageSet = pageSets[this.currentPageSet];

                    var selectedPage = currentPageSet.PageSet.Pages[currentPageIndex];
                    var dataFieldsType = item.DataFieldsType;

                    // Only a Course selection can take Course from another cell; other types go
                    // straight to writing.
                    if (dataFieldsType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Course))
                    {

                        // Looks for another graphical part on the same page, excluding this cell
                        // by ID, that already shows Course.
                        if (selectedPage.GraphicalParts.Where(part => part.ID != currentPartsId.ToString()).Any(x => x.IsExist(new List<DATA_FIELD_GRAPH>() { DATA_FIELD_GRAPH.Course }) == true))
                        {
                            var message = AppResources.ConfirmReplaceCourse;
                            // Declining leaves currentItem, the check marks and the page set
                            // untouched. ModalStack.First() expects at least one modal page; LINQ
                            // First throws when the sequence is empty.
                            if (!await navigation.ModalStack.First().DisplayAlert(string.Empty, message, AppResources.OK, AppResources.Cancel))
                            {
                                return;
                            }

                            // Repeats the query above and takes the first such part's ID, or -1
                            // when none is found.
                            var otherCellID = selectedPage.GraphicalParts.Where(part => part.ID != currentPartsId.ToString()).FirstOrDefault(x => x.IsExist(new List<DATA_FIELD_GRAPH>() { DATA_FIELD_GRAPH.Course }) == true)?.ID ?? "-1";

                            // The other cell gets ViewType Graphical and this cell's current
                            // attributes, so the two cells exchange: it shows what this cell
                            // showed, and this cell takes Course below.
                            foreach (var part in selectedPage.Parts)
                            {
                                if (part.ID == otherCellID)
                                {
                                    part.ViewType = "Graphical";
                                    // Fetched from PageSetManager before UpdateSettingsAsync runs,
                                    // so it still holds this cell's attributes from before this
                                    // tap.
                                    part.PartsAttributeSets = PageSetManager.GetPartsAttributeSet(this.currentPageSet, this.currentPageIndex, this.currentPartsId, cycleComputer.DeviceID);

                                    Logger.D($"Exchange DF.");
                                    break;
                                }
                            }
                        }
                    }

                    // Must be set before CreateSelectedItemPartsAttributeSet, which builds the
                    // attributes from currentItem.
                    currentItem = item;
                    // Moves the check marks to the tapped row's path.
                    ApplyAllChecked(item);
                    var setItem = CreateSelectedItemPartsAttributeSet();

                    // The page set and page are passed in so the write includes any change made to
                    // the other cell above.
                    await UpdateSettingsAsync(setItem, currentPageSet, selectedPage);
                }
            }
        }

        /// <summary>
        /// True when both Value and Value2nd are equal by string equality, so two null values also
        /// match.
        /// </summary>
        bool CompareItemValue(DataFieldSettingsGraphItemData item1, DataFieldSettingsGraphItemData item2)
        {
            if (item1.Value == item2.Value && item1.Value2nd == item2.Value2nd)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns currentItem back into the attribute array stored for the cell: a GraphType entry
        /// first, then the options for that type. It is the inverse of the lookups in
        /// SetCurrentGraphItemAndChecked and FindItemData, so names and value formats must stay in
        /// step with them. Rows with OnlyTop produce GraphType alone.
        /// </summary>
        PartsAttributeSet[] CreateSelectedItemPartsAttributeSet()
        {
            List<PartsAttributeSet> setItem = new List<PartsAttributeSet>();

            PartsAttributeSet attribute;

            // 「第1階層」
            var graphType = currentItem.DataFieldsType;
            // Every array starts with GraphType, the entry SetCurrentGraphItemAndChecked looks for
            // first.
            attribute = new PartsAttributeSet() { Name = "GraphType", Value = graphType };
            setItem.Add(attribute);

            // PedalingChart(ペダリングチャート)
            if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.PedalingChart))
            {
                // 第2階層
                attribute = new PartsAttributeSet() { Name = "side", Value = currentItem.Parent.Value2nd };
                // side comes from the parent row's Value2nd, for example LEFT_RIGHT.
                setItem.Add(attribute);
                // 第3階層
                attribute = new PartsAttributeSet() { Name = "type", Value = currentItem.Parent.Value + "_" + currentItem.Value };
                // type joins mode and DataType: TORQUE + _ + POWER_5SEC gives TORQUE_POWER_5SEC,
                // which FindItemData splits again.
                setItem.Add(attribute);
            }

            // GearChart(ギアチャート)
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.GearChart))
            {
                // 第2階層
                attribute = new PartsAttributeSet() { Name = "GearPosition", Value = currentItem.Value };
                // Single-option types write the row's Value under the name
                // SetCurrentGraphItemAndChecked reads back: GearPosition, Time, Distance, Partner
                // or Target.
                setItem.Add(attribute);
            }

            // Training(トレーニング)
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Training))
            {
                // 第2階層
                attribute = new PartsAttributeSet() { Name = "Time", Value = currentItem.Value };
                setItem.Add(attribute);
            }

            // Course(コース)
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Course))
            {
                // 第2階層
                attribute = new PartsAttributeSet() { Name = "CourseEnabled", Value = currentItem.Value };
                setItem.Add(attribute);
                attribute = new PartsAttributeSet() { Name = "ShowHistory", Value = currentItem.Value2nd };
                setItem.Add(attribute);
                // Course always carries a Scale: the value read at attach time, or SCALE_4 when
                // none was read.
                attribute = new PartsAttributeSet() { Name = "Scale", Value = DefaultCourseScale };
                setItem.Add(attribute);
            }

            // Profile(プロファイル)
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Profile))
            {
                // 第2階層
                attribute = new PartsAttributeSet() { Name = "Distance", Value = currentItem.Value };
                setItem.Add(attribute);
            }

            // Partner(パートナー)
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Partner))
            {
                // 第2階層
                attribute = new PartsAttributeSet() { Name = "Partner", Value = currentItem.Value };
                setItem.Add(attribute);
            }

            // CueSheet(キューシート)
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.CueSheet))
            {
                // 第2階層
                if (!cycleComputer.HasOlderdProtocolVersionThan(ProtocolVersionProperties.DFRenewalCueSheetProtocolVersion))
                {
                    // Written only when the device is not older than the cue-sheet threshold;
                    // older devices get GraphType alone, which the attach code reads as ALL.
                    attribute = new PartsAttributeSet() { Name = "DisplayType", Value = currentItem.Value };
                    setItem.Add(attribute);
                }
            }

            // LiveSegment : ST-002 ライブセグメント項目
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LiveSegment))
            {
                // 第2階層
                attribute = new PartsAttributeSet() { Name = "Target", Value = currentItem.Value };
                setItem.Add(attribute);
            }
            else if (graphType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LapList))
            {
                // LapList leaves hold the display type in Value2nd, copied from their parent, and
                // the HideRestLap flag in Value.
                attribute = new PartsAttributeSet() { Name = "DisplayType", Value = currentItem.Value2nd };
                setItem.Add(attribute);

                attribute = new PartsAttributeSet() { Name = "HideRestLap", Value = currentItem.Value };
                setItem.Add(attribute);
            }

            return setItem.ToArray();
        }

        /// <summary>
        /// Unchecks the row and recursively every descendant, including rows not shown in
        /// ItemsList.
        /// </summary>
        void CheckOff(DataFieldSettingsGraphItemData data)
        {
            data.IsChecked = false;

            foreach (var child in data.ChildList)
            {
                child.IsChecked = false;
                CheckOff(child);
            }
        }

        /// <summary>
        /// Writes one cell's attributes: the part with ID currentPartsId on the page gets ViewType
        /// Graphical and the given array in place of its old one, then the whole page set is sent
        /// with SetPageSet. Callers may pass a page set and page they already changed; otherwise
        /// both are looked up from PageSetManager. If no part has the ID, the page set is still
        /// sent.
        /// </summary>
        async Task UpdateSettingsAsync(PartsAttributeSet[] changeAttributeSets, PageSetRoot ps = null, DeviceApp.Model.DataField.Page p = null)
        {
            // These locals shadow the fields; this.currentPageSet is the index.
            var currentPageSet = ps ?? PageSetManager.GetPageSets(cycleComputer.DeviceID)[this.currentPageSet];
            var selectedPage = p ?? currentPageSet.PageSet.Pages[currentPageIndex];

            foreach (var part in selectedPage.Parts)
            {
                // IDs are compared as strings.
                if (part.ID == currentPartsId.ToString())
                {
                    part.ViewType = "Graphical";
                    part.PartsAttributeSets = changeAttributeSets;
                    // Only the first part with the ID is changed.
                    break;
                }
            }

            // The page number is currentPageIndex + 1, as in RestoreDataFields.
            await cycleComputer.CretePageSetConfig().SetPageSet(currentPageSet, this.currentPageSet, currentPageIndex + 1);
        }

        /// <summary>
        /// Counts a node and its visible descendants into count and adds every node except the
        /// first one visited to openedChildList. It descends only into nodes whose IsOpened is set,
        /// mirroring which rows are in ItemsList.
        /// </summary>
        void CountNodeChild(DataFieldSettingsGraphItemData node, ref int count, List<DataFieldSettingsGraphItemData> openedChildList)
        {
            // count is 0 only for the starting node, so the tapped parent itself is left out of
            // the list.
            if (count != 0)
            {
                openedChildList.Add(node);
            }
            count++;


            // Children of closed nodes are not in ItemsList, so they are not counted.
            if (node.IsOpened)
            {
                var subNodes = node.ChildList;
                for (var i = 0; i < node.ChildList.Count; i++)
                {
                    CountNodeChild(subNodes[i], ref count, openedChildList);
                }
            }
        }

        /// <summary>
        /// Builds the whole option tree once: seventeen top-level rows in fixed order and a
        /// separator, with Profile and LiveSegment labels chosen from the unit setting and rider
        /// gender. Parent rows have ItemType.Parent and children; rows with OnlyTop are
        /// ItemType.Child at indent 1 and are selected directly. Each Value set here is the exact
        /// string stored in the cell's attributes.
        /// </summary>
        void BuildData()
        {
            // SI selects kilometre labels and any other unit mile labels; only ItemName changes.
            var isDistanceMetric = config1.Value.UnitType == UNIT_TYPE.SI;
            // Used only for the LiveSegment KOM label.
            var gender = cycleComputer.CreateRiderConfig().Value.Gender;

            // PedalingChart
            var pedalingChart = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Parent,
                ItemName = AppResources.PedalingChart,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.PedalingChart),
                ChildList = new List<DataFieldSettingsGraphItemData>
                {
                    // VectorChart_Left
                    new DataFieldSettingsGraphItemData
                    {
                        // Second-level PedalingChart rows carry two keys: ViewMode in Value and
                        // ViewSide in Value2nd. All six rows have the same eight DataType leaves,
                        // so a leaf is identified only together with its parent.
                        ItemType = ItemType.Parent,
                        ItemName = AppResources.VectorChart + ":" + AppResources.Left,
                        Indent = 2,
                        Key = "ViewMode",
                        Value = "VECTOR",
                        Key2nd = "ViewSide",
                        Value2nd = "LEFT",
                        ChildList = new List<DataFieldSettingsGraphItemData>
                        {
                            new DataFieldSettingsGraphItemData
                            {
                                // Leaves set only Key and Value; SetParent fills in DataFieldsType
                                // and Parent.
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Power,
                                Key = "DataType",
                                Value = "POWER",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_3sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_3SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_5sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_5SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_10sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_10SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFICIENCY",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_3sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_3SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_5sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_5SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_10sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_10SEC",
                                RadioLevel = 1
                            }
                        }
                    },
                    // VectorChart_Right
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Parent,
                        ItemName = AppResources.VectorChart + ":" + AppResources.Right,
                        Indent = 2,
                        Key = "ViewMode",
                        Value = "VECTOR",
                        Key2nd = "ViewSide",
                        Value2nd = "RIGHT",
                        ChildList = new List<DataFieldSettingsGraphItemData>
                        {
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Power,
                                Key = "DataType",
                                Value = "POWER",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_3sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_3SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_5sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_5SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_10sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_10SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFICIENCY",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_3sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_3SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_5sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_5SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_10sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_10SEC",
                                RadioLevel = 1
                            }
                        }
                    },
                    // VectorChart_Right&Left
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Parent,
                        ItemName = AppResources.VectorChart + ":" + AppResources.RightAndLeft,
                        Indent = 2,
                        Key = "ViewMode",
                        Value = "VECTOR",
                        Key2nd = "ViewSide",
                        Value2nd = "LEFT_RIGHT",
                        ChildList = new List<DataFieldSettingsGraphItemData>
                        {
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Power,
                                Key = "DataType",
                                Value = "POWER",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_3sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_3SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_5sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_5SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_10sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_10SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFICIENCY",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_3sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_3SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_5sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_5SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_10sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_10SEC",
                                RadioLevel = 1
                            }
                        }
                    },
                    // TorqueChart_Left
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Parent,
                        ItemName = AppResources.TorqueChart + ":" + AppResources.Left,
                        Indent = 2,
                        Key = "ViewMode",
                        Value = "TORQUE",
                        Key2nd = "ViewSide",
                        Value2nd = "LEFT",
                        ChildList = new List<DataFieldSettingsGraphItemData>
                        {
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Power,
                                Key = "DataType",
                                Value = "POWER",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_3sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_3SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_5sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_5SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_10sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_10SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFICIENCY",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_3sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_3SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_5sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_5SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_10sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_10SEC",
                                RadioLevel = 1
                            }
                        }
                    },
                    // TorqueChart_Right
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Parent,
                        ItemName = AppResources.TorqueChart + ":" + AppResources.Right,
                        Indent = 2,
                        Key = "ViewMode",
                        Value = "TORQUE",
                        Key2nd = "ViewSide",
                        Value2nd = "RIGHT",
                        ChildList = new List<DataFieldSettingsGraphItemData>
                        {
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Power,
                                Key = "DataType",
                                Value = "POWER",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_3sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_3SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_5sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_5SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_10sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_10SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFICIENCY",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_3sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_3SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_5sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_5SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_10sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_10SEC",
                                RadioLevel = 1
                            }
                        }
                    },
                    // TorqueChart_Right&Left
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Parent,
                        ItemName = AppResources.TorqueChart + ":" + AppResources.RightAndLeft,
                        Indent = 2,
                        Key = "ViewMode",
                        Value = "TORQUE",
                        Key2nd = "ViewSide",
                        Value2nd = "LEFT_RIGHT",
                        ChildList = new List<DataFieldSettingsGraphItemData>
                        {
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Power,
                                Key = "DataType",
                                Value = "POWER",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_3sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_3SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_5sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_5SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_10sAvg + AppResources.Power,
                                Key = "DataType",
                                Value = "POWER_10SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFICIENCY",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_3sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_3SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_5sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_5SEC",
                                RadioLevel = 1
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                Indent = 3,
                                ItemName = AppResources.Msg_10sAvg + AppResources.Efficiency,
                                Key = "DataType",
                                Value = "EFFI_10SEC",
                                RadioLevel = 1
                            }
                        }
                    }
                }
            };
            // Links the subtree and copies the PedalingChart type down to all 54 rows beneath it.
            SetParent(pedalingChart, pedalingChart.ChildList);
            // Added first, which puts PedalingChart at position 0 of ItemsList; the leaf insertion
            // in SetCurrentGraphItemAndChecked depends on this.
            definitionList.Add(pedalingChart);

            // GearChart
            var gearChart = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Parent,
                ItemName = AppResources.GearChart,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.GearChart),
                ChildList = new List<DataFieldSettingsGraphItemData>
                {
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.Front,
                        Key = "GearPosition",
                        Value = "FRONT"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.Rear,
                        Key = "GearPosition",
                        Value = "REAR"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.FrontSlashRear,
                        Key = "GearPosition",
                        Value = "FRONT_AND_REAR"
                    }
                }
            };
            SetParent(gearChart, gearChart.ChildList);
            definitionList.Add(gearChart);

            // Training
            var training = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Parent,
                ItemName = AppResources.Training,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Training),
                ChildList = new List<DataFieldSettingsGraphItemData>
                {
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.DataFieldGraphHorizontal + AppResources.TrainingTime5,
                        Key = "Time",
                        Value = "5MIN"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.DataFieldGraphHorizontal + AppResources.TrainingTime10,
                        Key = "Time",
                        Value = "10MIN"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.DataFieldGraphHorizontal + AppResources.TrainingTime20,
                        Key = "Time",
                        Value = "20MIN"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.DataFieldGraphHorizontal + AppResources.TrainingTime60,
                        Key = "Time",
                        Value = "60MIN"
                    }
                }
            };
            SetParent(training, training.ChildList);
            definitionList.Add(training);

            // TSS
            var tss = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Child,
                ItemName = AppResources.TSS,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.TSS),
                OnlyTop = true
            };
            // OnlyTop rows have no children, so SetParent visits nothing here.
            SetParent(tss, tss.ChildList);
            definitionList.Add(tss);

            // MMP
            var mmp = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Child,
                ItemName = AppResources.MMP,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.MMP),
                OnlyTop = true

            };
            SetParent(mmp, mmp.ChildList);
            definitionList.Add(mmp);

            // Intensity
            var intensity = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Child,
                ItemName = AppResources.Intensity,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Intensity),
                OnlyTop = true
            };
            SetParent(intensity, intensity.ChildList);
            definitionList.Add(intensity);

            // Level
            var level = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Child,
                ItemName = AppResources.Level,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Level),
                OnlyTop = true
            };
            SetParent(level, level.ChildList);
            definitionList.Add(level);

            // Balance
            var balance = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Child,
                ItemName = AppResources.Balance,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Balance),
                OnlyTop = true
            };
            SetParent(balance, balance.ChildList);
            definitionList.Add(balance);

            // Efficiency
            var efficiency = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Child,
                ItemName = AppResources.Efficiency,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Efficiency),
                OnlyTop = true
            };
            SetParent(efficiency, efficiency.ChildList);
            definitionList.Add(efficiency);

            // Course
            var course = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Parent,
                ItemName = AppResources.Course,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Course),
                ChildList = new List<DataFieldSettingsGraphItemData>
                {
                    new DataFieldSettingsGraphItemData
                    {
                        // The four children cover every combination of the two flags, so both are
                        // needed to pick one.
                        ItemType = ItemType.Child,
                        ItemName = AppResources.Course + AppResources.Enable + "/" + AppResources.History + AppResources.Enable,
                        Indent = 2,
                        Key = "CourseEnabled",
                        Value = "1",
                        Key2nd = "ShowHistory",
                        Value2nd = "1",
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        ItemName = AppResources.Course + AppResources.Enable + "/" + AppResources.History + AppResources.Disable,
                        Indent = 2,
                        Key = "CourseEnabled",
                        Value = "1",
                        Key2nd = "ShowHistory",
                        Value2nd = "0",
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        ItemName = AppResources.Course + AppResources.Disable + "/" + AppResources.History + AppResources.Enable,
                        Indent = 2,
                        Key = "CourseEnabled",
                        Value = "0",
                        Key2nd = "ShowHistory",
                        Value2nd = "1",
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        ItemName = AppResources.Course + AppResources.Disable + "/" + AppResources.History + AppResources.Disable,
                        Indent = 2,
                        Key = "CourseEnabled",
                        Value = "0",
                        Key2nd = "ShowHistory",
                        Value2nd = "0",
                    }
                }
            };
            SetParent(course, course.ChildList);
            definitionList.Add(course);

            // Profile
            var profile = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Parent,
                ItemName = AppResources.Profile,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Profile),
                ChildList = new List<DataFieldSettingsGraphItemData>
                {
                    new DataFieldSettingsGraphItemData
                    {
                        // The Value stays in kilometres whatever the label shows, so the stored
                        // attribute does not depend on the unit setting.
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.DataFieldGraphHorizontal + (isDistanceMetric ? AppResources.Dist1km : AppResources.Dist06mile),
                        Key = "Distance",
                        Value = "1km"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.DataFieldGraphHorizontal + (isDistanceMetric ? AppResources.Dist5km : AppResources.Dist3mile),
                        Key = "Distance",
                        Value = "5km"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.DataFieldGraphHorizontal + (isDistanceMetric ? AppResources.Dist10km : AppResources.Dist6mile),
                        Key = "Distance",
                        Value = "10km"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.DataFieldGraphHorizontal + (isDistanceMetric ? AppResources.Dist50km : AppResources.Dist30mile),
                        Key = "Distance",
                        Value = "50km"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.DataFieldGraphHorizontal + (isDistanceMetric ? AppResources.Dist100km : AppResources.Dist60mile),
                        Key = "Distance",
                        Value = "100km"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.DataFieldGraphHorizontal + (isDistanceMetric ? AppResources.Dist200km : AppResources.Dist120mile),
                        Key = "Distance",
                        Value = "200km"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.DataFieldGraphHorizontal + (isDistanceMetric ? AppResources.Dist500km : AppResources.Dist300mile),
                        Key = "Distance",
                        Value = "500km"
                    },
                }
            };
            SetParent(profile, profile.ChildList);
            definitionList.Add(profile);

            // Partner
            var partner = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Parent,
                ItemName = AppResources.LivePartner,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Partner),
                ChildList = new List<DataFieldSettingsGraphItemData>
                {
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.Partner1,
                        Key = "Partner",
                        Value = "PARTNER_1"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.Partner2,
                        Key = "Partner",
                        Value = "PARTNER_2"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.Partner3,
                        Key = "Partner",
                        Value = "PARTNER_3"
                    }
                }
            };

            SetParent(partner, partner.ChildList);
            definitionList.Add(partner);

            // CueSheet
            var cueSheet = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Parent,
                ItemName = AppResources.CueSheet,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.CueSheet),
                ChildList = new List<DataFieldSettingsGraphItemData>
                {
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.All,
                        Key = "DisplayType",// CueType
                        Value = "ALL"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.TurnLeftOrRight,
                        Key = "DisplayType",// CueType
                        Value = "TURN"
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.CuePoint,
                        Key = "DisplayType",// CueType
                        Value = "CUE"
                    }
                }
            };
            SetParent(cueSheet, cueSheet.ChildList);
            definitionList.Add(cueSheet);

            // === ST-002 ライブセグメント項目 ===
            var liveSegment = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Parent,
                ItemName = AppResources.LiveSegment,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LiveSegment),
                ChildList = new List<DataFieldSettingsGraphItemData>
                {
                    new DataFieldSettingsGraphItemData
                    {
                        // The label follows the rider's gender; Value is KOM either way.
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.Target + (gender == GENDER.FEMALE ? AppResources.QOM : AppResources.KOM),
                        Key = "Target",
                        Value = "KOM"
                    },
                    // ST-002 PR項目
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Child,
                        Indent = 2,
                        ItemName = AppResources.Target + AppResources.PR,
                        Key = "Target",
                        Value = "PR"
                    },
                }
            };
            SetParent(liveSegment, liveSegment.ChildList);
            definitionList.Add(liveSegment);

            // ST-002 セグメントプロファイル
            var segmentProfile = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Child,
                ItemName = AppResources.SegmentProfile,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.SegmentProfile),
                OnlyTop = true
            };
            SetParent(segmentProfile, segmentProfile.ChildList);
            definitionList.Add(segmentProfile);


            // LapList is the second three-level branch: four display types, each with an Enable
            // and a Disable HideRestLap leaf.
            var lapList = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Parent,
                ItemName = AppResources.LapList,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LapList),
                ChildList = new List<DataFieldSettingsGraphItemData>
                {
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Parent,
                        ItemName = AppResources.PowerLapAvg,
                        Indent = 2,
                        Key = "DisplayType",
                        Value = "POWER",
                        RadioLevel = 1,
                        ChildList = new List<DataFieldSettingsGraphItemData>
                        {
                            new DataFieldSettingsGraphItemData
                            {
                                // These leaves repeat their parent's DisplayType in Key2nd and
                                // Value2nd, which CreateSelectedItemPartsAttributeSet reads back.
                                ItemType = ItemType.Child,
                                ItemName = AppResources.HideRestLap + " " + AppResources.Enable,
                                Indent = 3,
                                Key = "HideRestLap",
                                Value = "1",
                                Key2nd = "DisplayType",
                                Value2nd = "POWER"
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                ItemName = AppResources.HideRestLap + " " + AppResources.Disable,
                                Indent = 3,
                                Key = "HideRestLap",
                                Value = "0",
                                Key2nd = "DisplayType",
                                Value2nd = "POWER"
                            },
                        }
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Parent,
                        ItemName = AppResources.AverageNPInLap,
                        Indent = 2,
                        Key = "DisplayType",
                        Value = "NP",
                        RadioLevel = 1,
                        ChildList = new List<DataFieldSettingsGraphItemData>
                        {
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                ItemName = AppResources.HideRestLap + " " + AppResources.Enable,
                                Indent = 3,
                                Key = "HideRestLap",
                                Value = "1",
                                Key2nd = "DisplayType",
                                Value2nd = "NP"
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                ItemName = AppResources.HideRestLap + " " + AppResources.Disable,
                                Indent = 3,
                                Key = "HideRestLap",
                                Value = "0",
                                Key2nd = "DisplayType",
                                Value2nd = "NP"
                            },
                        }
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Parent,
                        ItemName = AppResources.HeartRateLapAvg,
                        Indent = 2,
                        Key = "DisplayType",
                        Value = "HR",
                        RadioLevel = 1,
                        ChildList = new List<DataFieldSettingsGraphItemData>
                        {
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                ItemName = AppResources.HideRestLap + " " + AppResources.Enable,
                                Indent = 3,
                                Key = "HideRestLap",
                                Value = "1",
                                Key2nd = "DisplayType",
                                Value2nd = "HR"
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                ItemName = AppResources.HideRestLap + " " + AppResources.Disable,
                                Indent = 3,
                                Key = "HideRestLap",
                                Value = "0",
                                Key2nd = "DisplayType",
                                Value2nd = "HR"
                            },
                        }
                    },
                    new DataFieldSettingsGraphItemData
                    {
                        ItemType = ItemType.Parent,
                        ItemName = AppResources.SpeedLapAvg,
                        Indent = 2,
                        Key = "DisplayType",
                        Value = "SPEED",
                        RadioLevel = 1,
                        ChildList = new List<DataFieldSettingsGraphItemData>
                        {
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                ItemName = AppResources.HideRestLap + " " + AppResources.Enable,
                                Indent = 3,
                                Key = "HideRestLap",
                                Value = "1",
                                Key2nd = "DisplayType",
                                Value2nd = "SPEED"
                            },
                            new DataFieldSettingsGraphItemData
                            {
                                ItemType = ItemType.Child,
                                ItemName = AppResources.HideRestLap + " " + AppResources.Disable,
                                Indent = 3,
                                Key = "HideRestLap",
                                Value = "0",
                                Key2nd = "DisplayType",
                                Value2nd = "SPEED"
                            },
                        }
                    },
                }
            };

            // Links the four display-type rows and their eight leaves to LapList and gives them
            // its type.
            SetParent(lapList, lapList.ChildList);
            definitionList.Add(lapList);

            // CdA
            var cda = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Child,
                ItemName = AppResources.CdA,
                Indent = 1,
                DataFieldsType = DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.CdA),
                OnlyTop = true
            };
            SetParent(cda, cda.ChildList);
            definitionList.Add(cda);


            // セパレータ
            var separator = new DataFieldSettingsGraphItemData
            {
                ItemType = ItemType.Separator
            };
            // The separator is added without SetParent, so it has no DataFieldsType and no Parent.
            definitionList.Add(separator);

            // ObservableCollectionを初期化し、配信対象データを格納
            this.ItemsList = new RangeObservableCollection<DataFieldSettingsGraphItemData>();
            // ItemsList is created new here and filled only with the top-level rows and the
            // separator, none of them expanded.
            foreach (var data in definitionList)
            {
                this.ItemsList.Add(data);
            }
        }

        /// <summary>
        /// Sets Parent on every descendant and copies the top-level DataFieldsType down, recursing
        /// through each child's ChildList. IndexOfItemsList, FindItemData and the type checks in
        /// OnListItemTapped all depend on descendants sharing the top-level type.
        /// </summary>
        void SetParent(DataFieldSettingsGraphItemData parent, List<DataFieldSettingsGraphItemData> childList)
        {
            foreach (var child in childList)
            {
                // Parent lets ApplyAllOpened, DoApplyAllChecked and the attribute building walk
                // upward from a leaf.
                child.Parent = parent;
                child.DataFieldsType = parent.DataFieldsType;
                SetParent(child, child.ChildList);
            }
        }

        /// <summary>
        /// Disables rows the connected device's protocol version cannot use. An entry of
        /// Define.GraphicalLimitedDataFieldDataList applies when the device is older than its
        /// threshold and, unless its cell size is ALL, when that size maps to this cell's allowed
        /// view type. Its attribute list names a path: the first Value is a graph type and later
        /// attributes step down the tree. The deepest row reached and all its descendants become
        /// untappable.
        /// </summary>
        void DisableLimitedDataFields()
        {
            foreach (var limitedDataField in DeviceApp.Model.DataField.Define.GraphicalLimitedDataFieldDataList)
            {
                // Entries whose threshold the device meets are skipped.
                if (cycleComputer.HasOlderdProtocolVersionThan(limitedDataField.LimitedProtocolVersionThreshold))
                {
                    if (limitedDataField.LimitedCellSize != DataFieldLayoutCellSize.ALL)
                    {
                        // A size-restricted entry applies only to cells whose allowed view type
                        // matches that size.
                        if (limitedDataField.LimitedCellSize.ToAllowViewType() != cellAllowViewType)
                        {
                            continue;
                        }
                    }

                    // Entries without an attribute list disable nothing.
                    if (limitedDataField.LimitedPartsAttributeSet != null)
                    {
                        // Only indent-1 rows are considered, so this finds the top-level row of
                        // the type named by the first attribute.
                        var targetData = ItemsList.Where(item => item.Indent == 1).FirstOrDefault(item => item.DataFieldsType == limitedDataField.LimitedPartsAttributeSet.First().Value);

                        // parentLevel counts the attributes the walk has used and level is the
                        // total; the walk stops when they are equal.
                        var parentLevel = 1;
                        var level = limitedDataField.LimitedPartsAttributeSet.Count();

                        var limitedAttributeSet = limitedDataField.LimitedPartsAttributeSet;
                        // PedalingChart and Course need two attributes at the first step down,
                        // because their second-level rows match on both Key and Key2nd.
                        if (targetData.DataFieldsType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.PedalingChart) ||
                            targetData.DataFieldsType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Course))
                        {
                            while (parentLevel != level)
                            {
                                if (parentLevel == 1)
                                {
                                    // A child matches when its Value equals the attribute named by
                                    // its Key and its Value2nd equals the attribute named by its
                                    // Key2nd. If none matches, targetData stays on the current
                                    // row, which is then the one disabled.
                                    targetData = targetData.ChildList.Where(child => child.Value == limitedAttributeSet.FirstOrDefault(set => set.Name == child.Key)?.Value)
                                                                     .FirstOrDefault(child => child.Value2nd == limitedAttributeSet.FirstOrDefault(set => set.Name == child.Key2nd)?.Value) ?? targetData;

                                    // 第2階層はKeyとKey2ndの2属性を使用する
                                    parentLevel++;
                                }
                                else
                                {
                                    // Deeper levels match on Key alone, leaving targetData
                                    // unchanged when no child matches.
                                    targetData = targetData.ChildList.FirstOrDefault(child => child.Value == limitedAttributeSet.FirstOrDefault(set => set.Name == child.Key)?.Value) ?? targetData;
                                }

                                // With the increment above, the first step uses two attributes.
                                // Example: Course with GraphType, CourseEnabled and ShowHistory
                                // has level 3, so one step reaches the leaf and parentLevel goes
                                // from 1 to 3. For PedalingChart, four attributes reach a DataType
                                // leaf and three stop at the mode and side row.
                                parentLevel++;
                            }
                        }
                        else if (targetData.DataFieldsType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.GearChart) ||
                                 targetData.DataFieldsType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Training) ||
                                 targetData.DataFieldsType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Profile) ||
                                 targetData.DataFieldsType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.Partner) ||
                                 targetData.DataFieldsType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.CueSheet) ||
                                 targetData.DataFieldsType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LiveSegment) ||
                                 targetData.DataFieldsType == DataFieldDefineExtends.ToGraphType(DATA_FIELD_GRAPH.LapList))
                        {
                            // The other branched types use one attribute per level, matching each
                            // child's Key to an attribute name. Example: LapList with GraphType,
                            // DisplayType and HideRestLap has level 3 and ends on a leaf. Types in
                            // neither list, such as TSS, stay on the top-level row.
                            while (parentLevel != level)
                            {
                                // As above, a step with no match leaves targetData where it is.
                                targetData = targetData.ChildList.FirstOrDefault(child => child.Value == limitedAttributeSet.FirstOrDefault(set => set.Name == child.Key).Value) ?? targetData;
                                parentLevel++;
                            }
                        }

                        if (targetData != null)
                        {
                            Logger.D($"Limited graphical DF : {targetData.ItemName}");
                            // Disabling a row also disables its subtree, so none of its options
                            // can be opened or chosen.
                            targetData.IsEnableTapped = false;
                            DisableChildList(targetData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recursively marks every descendant untappable, including rows not currently in
        /// ItemsList.
        /// </summary>
        private void DisableChildList(DataFieldSettingsGraphItemData targetData)
        {
            foreach (var a in targetData.ChildList)
            {
                a.IsEnableTapped = false;
                DisableChildList(a);
            }
        }
    }
}

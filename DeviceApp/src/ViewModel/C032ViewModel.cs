/*
 * Drives a screen that shows the cycle computer's page sets in the upper area and a list of sample
 * pages in the lower ("under") area. Refresh loads the page sets from PageSetManager, then selects
 * the current set and page from the device's page set config. RefreshUnder loads sample pages
 * filtered by a condition kept in Application.Current.Properties, sets the wind display mode on
 * certain sample pages to match the unit type, and builds the filter status text. Later changes to
 * SelectedPageIndex write the current set and page back to the config. Replacing an item in Pages
 * copies the page list into the selected page set and writes the whole set back. The isActive flag
 * gates all of this, so nothing is loaded or written while the view is detached.
 */
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Device;
using DeviceApp.Model.DataField;
using DeviceApp.Resource;
using DeviceApp.ViewModel.Types;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using Page = DeviceApp.Model.DataField.Page;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// Derives from BindableObject, so the static BindableProperty fields below store the values of
    /// its properties and raise change notifications for bindings.
    /// </summary>
    class C032ViewModel : BindableObject
    {
        // ページセット選択中のページセットのIndex番号
        public static readonly BindableProperty SelectedPageSetIndexProperty =
            BindableProperty.Create(nameof(SelectedPageSetIndex), typeof(int), typeof(C032ViewModel), -1, BindingMode.OneWay);
        // Unerサンプルページ選択中のページセットのIndex番号
        public static readonly BindableProperty SelectedUnderPageSetIndexProperty =
            BindableProperty.Create(nameof(SelectedUnderPageSetIndex), typeof(int), typeof(C032ViewModel), -1, BindingMode.OneWay);
        // 現在選択中のページセット名
        public static readonly BindableProperty CurrentPageSetNameProperty =
            BindableProperty.Create(nameof(CurrentPageSetName), typeof(string), typeof(C032ViewModel), null, BindingMode.OneWay);
        // 現在のページセット選択中のページのIndex番号
        public static readonly BindableProperty SelectedPageIndexProperty =
            BindableProperty.Create(nameof(SelectedPageIndex), typeof(int), typeof(C032ViewModel), -1, BindingMode.TwoWay, null, async (bindable, oldValue, newValue) =>
        {
            // Runs after each actual change of SelectedPageIndex, whether it comes from the view
            // through the two-way binding or from Refresh.
            var self = (C032ViewModel)bindable;

            if (!self.isActive)
            {
                return;
            }

            var index = (int)newValue;

            // Skips moves from -1 and moves to -1, so only a switch between two real pages reaches
            // the device. When Refresh sets -1 and then 2, the -1→2 step returns here.
            if ((int)oldValue < 0 || index < 0)
            {
                return;
            }

            // The name label is queued on the main thread, while the config write below starts
            // right away without waiting for it.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Indices 0 to 9 map to the ten page name resources; for example, index 3 gives
                // Page4. Any other index leaves CurrentPageName unchanged.
                switch (index)
                {
                    case 0: self.CurrentPageName = AppResources.Page1; return;
                    case 1: self.CurrentPageName = AppResources.Page2; return;
                    case 2: self.CurrentPageName = AppResources.Page3; return;
                    case 3: self.CurrentPageName = AppResources.Page4; return;
                    case 4: self.CurrentPageName = AppResources.Page5; return;
                    case 5: self.CurrentPageName = AppResources.Page6; return;
                    case 6: self.CurrentPageName = AppResources.Page7; return;
                    case 7: self.CurrentPageName = AppResources.Page8; return;
                    case 8: self.CurrentPageName = AppResources.Page9; return;
                    case 9: self.CurrentPageName = AppResources.Page10; return;
                    default: return;
                }
            });

            // Writes the set index and the one-based page number; the bool result is not used.
            await self.UpdateCurrentPageSetAsync();
        });

        // Unerサンプルページ選択中のページのIndex番号
        public static readonly BindableProperty SelectedUnderPageIndexProperty =
            BindableProperty.Create(nameof(SelectedUnderPageIndex), typeof(int), typeof(C032ViewModel), -1, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            var self = (C032ViewModel)bindable;

            if (!self.isActive)
            {
                return;
            }

            var index = (int)newValue;

            // Same guard as for the upper page: the first selection after a reset to -1 is
            // ignored, and RefreshUnder sets the label itself.
            if ((int)oldValue < 0 || index < 0)
            {
                return;
            }

            self.UnderPageIndex = index;

            Device.BeginInvokeOnMainThread(() =>
            {
                // Shows the one-based position over the total; for example, index 4 of 12 sample
                // pages gives "5/12".
                self.CurrentUnderPageName = (index + 1).ToString() + @"/" + self.UnderPages.Count.ToString();
            });
        });

        // サンプルページ選択ボタンが有効
        public static readonly BindableProperty SelectSamplePageCommandEnabledProperty =
            BindableProperty.Create(nameof(SelectSamplePageCommandEnabled), typeof(bool), typeof(C032ViewModel), false, BindingMode.OneWay);
        // カスタムデータフィールドボタンが有効
        public static readonly BindableProperty CustomDataFieldCommandEnabledProperty =
            BindableProperty.Create(nameof(CustomDataFieldCommandEnabled), typeof(bool), typeof(C032ViewModel), false, defaultBindingMode: BindingMode.OneWay);

        // サンプルページ選択ボタンが有効
        public static readonly BindableProperty SelectUnderSamplePageCommandEnabledProperty =
            BindableProperty.Create(nameof(SelectUnderSamplePageCommandEnabled), typeof(bool), typeof(C032ViewModel), false, BindingMode.OneWay);
        // カスタムデータフィールドボタンが有効
        public static readonly BindableProperty CustomUnderDataFieldCommandEnabledProperty =
            BindableProperty.Create(nameof(CustomUnderDataFieldCommandEnabled), typeof(bool), typeof(C032ViewModel), false, defaultBindingMode: BindingMode.OneWay);

        // ページ名
        public static readonly BindableProperty CurrentPageNameProperty =
            BindableProperty.Create(nameof(CurrentPageName), typeof(string), typeof(C032ViewModel), null, BindingMode.OneWay);

        // ページ名
        public static readonly BindableProperty CurrentUnderPageNameProperty =
            BindableProperty.Create(nameof(CurrentUnderPageName), typeof(string), typeof(C032ViewModel), null, BindingMode.OneWay);

        // フィルタリング状態メッセージ
        public static readonly BindableProperty FilterTextProperty =
            BindableProperty.Create(nameof(FilterText), typeof(string), typeof(C032ViewModel), null, BindingMode.OneWay);

        public RangeObservableCollection<string> PageSetNames { get; } = new RangeObservableCollection<string>();

        /// <summary>
        /// Holds the pages of the selected page set, in the same order as that set's Pages array.
        /// </summary>
        public RangeObservableCollection<Page> Pages { get; } = new RangeObservableCollection<Page>();

        /// <summary>
        /// Holds the sample pages left after the filter is applied, as loaded by RefreshUnder.
        /// </summary>
        public RangeObservableCollection<Page> UnderPages { get; } = new RangeObservableCollection<Page>();

        public Command SelectSamplePageCommand { get; }

        public Command CustomDataFieldCommand { get; }

        public string CurrentPageSetName
        {
            get => (string)GetValue(CurrentPageSetNameProperty);
            set => SetValue(CurrentPageSetNameProperty, value);
        }

        public int SelectedPageSetIndex
        {
            get => (int)GetValue(SelectedPageSetIndexProperty);
            set => SetValue(SelectedPageSetIndexProperty, value);
        }

        public int SelectedUnderPageSetIndex
        {
            get => (int)GetValue(SelectedUnderPageSetIndexProperty);
            set => SetValue(SelectedUnderPageSetIndexProperty, value);
        }

        public int SelectedPageIndex
        {
            get => (int)GetValue(SelectedPageIndexProperty);
            set => SetValue(SelectedPageIndexProperty, value);
        }

        public int SelectedUnderPageIndex
        {
            get => (int)GetValue(SelectedUnderPageIndexProperty);
            set => SetValue(SelectedUnderPageIndexProperty, value);
        }

        public bool SelectSamplePageCommandEnabled
        {
            get => (bool)GetValue(SelectSamplePageCommandEnabledProperty);
            set => SetValue(SelectSamplePageCommandEnabledProperty, value);
        }

        public bool CustomDataFieldCommandEnabled
        {
            get => (bool)GetValue(CustomDataFieldCommandEnabledProperty);
            set => SetValue(CustomDataFieldCommandEnabledProperty, value);
        }

        public bool SelectUnderSamplePageCommandEnabled
        {
            get => (bool)GetValue(SelectUnderSamplePageCommandEnabledProperty);
            set => SetValue(SelectUnderSamplePageCommandEnabledProperty, value);
        }

        public bool CustomUnderDataFieldCommandEnabled
        {
            get => (bool)GetValue(CustomUnderDataFieldCommandEnabledProperty);
            set => SetValue(CustomUnderDataFieldCommandEnabledProperty, value);
        }

        public string CurrentPageName
        {
            get => (string)GetValue(CurrentPageNameProperty);
            set => SetValue(CurrentPageNameProperty, value);
        }

        public string CurrentUnderPageName
        {
            get => (string)GetValue(CurrentUnderPageNameProperty);
            set => SetValue(CurrentUnderPageNameProperty, value);
        }

        public string FilterText
        {
            get => (string)GetValue(FilterTextProperty);
            set => SetValue(FilterTextProperty, value);
        }

        /// <summary>
        /// Set by OnAttachView and OnActive, and cleared by OnDetachView. While it is false, both
        /// property callbacks, the Pages handler and both refresh methods return at once.
        /// </summary>
        private bool isActive;

        /// <summary>
        /// Filled by Refresh and indexed by SelectedPageSetIndex in the Pages handler and in
        /// UpdatePageSetAsync, so it must be loaded before either of those runs.
        /// </summary>
        private PageSetRoot[] pageSets;

        // サンプルページUndarページ情報
        public int UnderPageIndex;
        /// <summary>
        /// Sample pages from the last RefreshUnder; their displaymode attributes may have been
        /// rewritten in place.
        /// </summary>
        private List<Page> pageSamples;
        private readonly CycleComputer cycleComputer;
        public C032ViewModel(CycleComputer cycleComputer, Action selectSamplePageCommandAction, Action customDataFieldCommandAction)
        {
            this.cycleComputer = cycleComputer;

            SelectSamplePageCommand = new Command(selectSamplePageCommandAction);
            CustomDataFieldCommand = new Command(customDataFieldCommandAction);
            // Reacts only to Replace actions, such as one page of the selected set being swapped
            // from the view; every other collection action is ignored.
            Pages.CollectionChanged += async (sender, e) =>
            {
                if (!isActive)
                {
                    return;
                }

                if (e.Action != NotifyCollectionChangedAction.Replace)
                {
                    return;
                }

                // Copies every page back by position into the selected set, so Pages must not be
                // longer than that set's Pages array. The whole set is then written to the device.
                for (var i = 0; i < Pages.Count; i++)
                {
                    pageSets[SelectedPageSetIndex].PageSet.Pages[i] = Pages[i];
                }

                await UpdatePageSetAsync();
            };
        }

        /// <summary>
        /// Reloads both areas, while OnActive reloads only the sample list and keeps the page set
        /// selection.
        /// </summary>
        public void OnAttachView()
        {
            isActive = true;
            Refresh();
            RefreshUnder();
        }

        public void OnActive()
        {
            isActive = true;
            RefreshUnder();
        }

        public void OnDetachView()
        {
            isActive = false;
        }

        // 各UIとデータの再読み込みと更新を行う
        private void Refresh()
        {
            if (!isActive)
            {
                return;
            }

            pageSets = PageSetManager.GetPageSets(cycleComputer.DeviceID);

            // If any loaded page set is null, loading stops here, and the names, pages and
            // selections from before stay as they were.
            if (Array.FindIndex(pageSets, s => s is null) != -1)
            {
                Console.Error.WriteLine(@"ページセットデータ不正");
                return;
            }

            // Both selections are cleared first, so the -1→value steps below are skipped by the
            // SelectedPageIndex callback and a refresh does not write the config back.
            SelectedPageSetIndex = -1;
            SelectedPageIndex = -1;

            var names = new List<string>();
            Array.ForEach(pageSets, ps => names.Add(ps.PageSet.Name));

            PageSetNames.ResetItems(names);

            var pageSetConfig = cycleComputer.CretePageSetConfig();

            // Zero-based set number; a negative stored value becomes 0.
            var pageSetNumber = Math.Max(pageSetConfig.Value.CurrentPageSetNumber, 0);

            var pages = new List<Page>();
            Array.ForEach(pageSets[pageSetNumber].PageSet.Pages, p => pages.Add(p));

            Pages.ResetItems(pages);

            SelectedPageSetIndex = pageSetNumber;

            CurrentPageSetName = pageSets[pageSetNumber].PageSet.Name;

            // The config stores a one-based page number: a stored 3 gives index 2, and 0 or less
            // gives index 0.
            var pageNumber = Math.Max(pageSetConfig.Value.CurrentPageNumber - 1, 0);

            SelectedPageIndex = pageNumber;

            // The label is set directly because the callback skipped the -1→pageNumber step above;
            // indices past 9 leave it unchanged.
            switch (pageNumber)
            {
                case 0: CurrentPageName = AppResources.Page1; return;
                case 1: CurrentPageName = AppResources.Page2; return;
                case 2: CurrentPageName = AppResources.Page3; return;
                case 3: CurrentPageName = AppResources.Page4; return;
                case 4: CurrentPageName = AppResources.Page5; return;
                case 5: CurrentPageName = AppResources.Page6; return;
                case 6: CurrentPageName = AppResources.Page7; return;
                case 7: CurrentPageName = AppResources.Page8; return;
                case 8: CurrentPageName = AppResources.Page9; return;
                case 9: CurrentPageName = AppResources.Page10; return;
                default: return;
            }
        }

        private void RefreshUnder()
        {
            if (!isActive)
            {
                return;
            }

            // A fresh condition is used when none is stored in the application properties.
            var condition = new SamplePageFilterCondition();
            if (Application.Current.Properties.ContainsKey(PropertiesKey.SamplePageFilterCondition))
            {
                condition = Application.Current.Properties[PropertiesKey.SamplePageFilterCondition] as SamplePageFilterCondition;
            }

            pageSamples = PageSetManager.GetSamplePages(condition);

            // Both selections are cleared before the list is reloaded, so that selecting index 0
            // below is a -1→0 step, which the callback ignores.
            SelectedUnderPageSetIndex = -1;
            SelectedUnderPageIndex = -1;

            UnderPageIndex = 0;

            // SI maps to wind display mode "0" and any other unit type to "1".
            var unitParam_sw = cycleComputer.CreateSystemConfig1().Value.UnitType == CacheDataProvider.UNIT_TYPE.SI ? true : false;


            foreach (var item in pageSamples)
            {
                // Only sample pages whose number is in HasWindVelocitySamplePageNumberList are
                // checked. Number is parsed with int.Parse, so a non-numeric value throws
                // FormatException.
                if (DeviceApp.Model.DataField.Define.HasWindVelocitySamplePageNumberList.Contains(int.Parse(item.Number)))
                {
                    foreach (var pt in item.NumericalParts)
                    {

                        // stringのNullチェック
                        var pat = pt.PartsAttributeSets.FirstOrDefault(at => at.Name == "Ndatatype")?.Value ?? "";
                        var dat = pt.PartsAttributeSets.FirstOrDefault(at => at.Name == "datamode")?.Value ?? "";

                        // Targets numerical parts whose Ndatatype is WIND_INFO and whose datamode
                        // is "0"; a missing attribute reads as an empty string and never matches.
                        if (pat == "WIND_INFO" && dat == "0")
                        {

                            var dp_dat = pt.PartsAttributeSets.FirstOrDefault(at => at.Name == "displaymode")?.Value ?? "";

                            // Only displaymode values "0" and "1" are switched; any other value is
                            // kept. The lookup on the next line is sure to find the attribute,
                            // because dp_dat came from it.
                            if (dp_dat == "0" || dp_dat == "1")
                            {

                                // Changes the attribute object in place, so the Page objects in
                                // pageSamples carry the new value into UnderPages.
                                pt.PartsAttributeSets.FirstOrDefault(at => at.Name == "displaymode").Value = unitParam_sw ? "0" : "1";

                            }
                        }


                    }

                }

            }

            var pageSamples_list = new List<Page>();

            foreach (var item in pageSamples)
            {
                pageSamples_list.Add(item);
            }

            UnderPages.ResetItems(pageSamples_list);

            // The unfiltered list is fetched only to count the total number of sample pages for
            // the status text.
            var pageSamples_noFilter = PageSetManager.GetSamplePages();

            // UnderPageIndex was reset to 0, so the label below reads "1/" followed by the count,
            // for example "1/8".
            SelectedUnderPageIndex = UnderPageIndex;

            CurrentUnderPageName = (UnderPageIndex + 1).ToString() + @"/" + UnderPages.Count.ToString();

            // Both formats take the filtered count and then the total, for example 5 and 20. The
            // ON format is chosen only when the condition reports that it has criteria.
            if (condition.ExistsCondition == false)
            {
                FilterText = string.Format(AppResources.C032FilterOFF, pageSamples_list.Count, pageSamples_noFilter.ToList().Count);
            }
            else
            {
                FilterText = string.Format(AppResources.C032FilterON, pageSamples_list.Count, pageSamples_noFilter.ToList().Count);
            }
        }

        private async Task<bool> UpdateCurrentPageSetAsync()
        {
            var pageSetConfig = cycleComputer.CretePageSetConfig();
            // SelectedPageIndex is zero-based, while the config takes a one-based page number, so
            // index 0 is sent as page 1.
            return await pageSetConfig.SetCurrentPageSetAsync(SelectedPageSetIndex, SelectedPageIndex + 1);
        }

        private async Task<bool> UpdatePageSetAsync()
        {
            var pageSetConfig = cycleComputer.CretePageSetConfig();
            // Sends the whole selected set with its index and one-based page number; it needs
            // pageSets loaded and a valid SelectedPageSetIndex.
            return await pageSetConfig.SetPageSet(pageSets[SelectedPageSetIndex], SelectedPageSetIndex, SelectedPageIndex + 1);
        }
    }
}

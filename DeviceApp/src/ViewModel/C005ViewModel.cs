/*
 * Backs a screen that picks a page set, and a page within it, for one cycle computer and mirrors
 * the choice onto the device. Refresh reads the current page set from the device, loads all page
 * sets for its DeviceID into pageSets, and fills PageSetNames, Pages and the selected indices.
 * Changes to the two selected-index bindable properties then write the new selection back through
 * the page set config. The isActive flag, set by OnAttachView and cleared by OnDetachView, gates
 * Refresh and every change handler, and an index of -1 marks a state in which the handlers do
 * nothing.
 */
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Device;
using DeviceApp.Model.DataField;
using DeviceApp.View;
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
    class C005ViewModel: BindableObject
    {
        public Command SelectPageSetCommand { get; }
        public Command SelectSamplePageCommand { get; }
        public Command CustomDataFieldCommand { get; }
        public Command SelectThemeCommand { get; }

        public Command InitPageSetCommand { get; }

        /// <summary>
        /// Page set selection, where -1 means none. Its change handler rebuilds Pages from the
        /// chosen set, moves to the first page and stores the selection on the device.
        /// </summary>
        public static readonly BindableProperty SelectedPageSetIndexProperty = BindableProperty.Create(
            nameof(SelectedPageSetIndex),
            typeof(int),
            typeof(C005ViewModel),
            -1,
            BindingMode.OneWay,
            null,
            async (bindable, oldValue, newValue) => {
                var self = (C005ViewModel)bindable;
                if (!self.isActive)
                {
                    return;
                }
                var newInt = (int)newValue;
                var oldInt = (int)oldValue;
                // Skips transitions from or to -1, so Refresh can clear the index to -1 and then
                // set it to the device's value without writing that value back to the device.
                if (oldInt < 0 || newInt < 0)
                {
                    return;
                }
                {
                    var pages = new List<Page>();
                    Array.ForEach(self.pageSets[newInt].PageSet.Pages, p => pages.Add(p));
                    self.Pages.ResetItems(pages);
                    // When SelectedPageIndex is already 0, assigning 0 raises no change, so its
                    // handler would not write to the device; the write is done here instead. For
                    // example, switching sets while on page index 2 leaves the write to the
                    // SelectedPageIndex handler, while switching on index 0 writes here.
                    var isPageChanged = self.SelectedPageIndex == 0;
                    self.SelectedPageIndex = 0;
                    self.SelectSamplePageCommand_CheckIfCanExecute();
                    self.CustomDataFieldCommand_CheckIfCanExecute();
                    self.CurrentPageSetName = self.pageSets[newInt].PageSet.Name;

                    // A failed write (false) triggers a full Refresh on the main thread, so the
                    // screen again shows what the device holds.
                    if (isPageChanged && !await self.UpdateCurrentPageSetAsync())
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await self.Refresh();
                        });
                    }
                }
            });
        public static readonly BindableProperty CurrentPageSetNameProperty = BindableProperty.Create(
            nameof(CurrentPageSetName),
            typeof(string),
            typeof(C005ViewModel),
            null,
            BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);

        public static readonly BindableProperty CurrentThemeProperty = BindableProperty.Create(
            nameof(CurrentTheme),
            typeof(string),
            typeof(C005ViewModel),
            null,
            BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);

        /// <summary>
        /// Zero-based page within the selected set, two-way so the view's selection flows back
        /// here. Its handler is guarded like the page set one, then updates the command flags and
        /// stores the selection on the device.
        /// </summary>
        public static readonly BindableProperty SelectedPageIndexProperty = BindableProperty.Create(
            nameof(SelectedPageIndex),
            typeof(int),
            typeof(C005ViewModel),
            -1,
            BindingMode.TwoWay,
            null,
            async (bindable, oldValue, newValue) => {
                var self = (C005ViewModel)bindable;
                if (!self.isActive)
                {
                    return;
                }
                var newInt = (int)newValue;
                var oldInt = (int)oldValue;
                if (oldInt < 0 || newInt < 0)
                {
                    return;
                }
                self.SelectSamplePageCommand_CheckIfCanExecute();
                self.CustomDataFieldCommand_CheckIfCanExecute();
                await self.UpdateCurrentPageSetAsync();
            });
        public static readonly BindableProperty SelectSamplePageCommandEnabledProperty = BindableProperty.Create(
            nameof(SelectSamplePageCommandEnabled),
            typeof(bool),
            typeof(C005ViewModel),
            false,
            BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);
        public static readonly BindableProperty CustomDataFieldCommandEnabledProperty = BindableProperty.Create(
            nameof(CustomDataFieldCommandEnabled),
            typeof(bool),
            typeof(C005ViewModel),
            false,
            BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);

        public string CurrentPageSetName
        {
            get
            {
                return (string)GetValue(CurrentPageSetNameProperty);
            }
            set
            {
                SetValue(CurrentPageSetNameProperty, value);
            }
        }

        public int SelectedPageSetIndex
        {
            get
            {
                return (int)GetValue(SelectedPageSetIndexProperty);
            }
            set
            {
                SetValue(SelectedPageSetIndexProperty, value);
            }
        }
        public int SelectedPageIndex
        {
            get
            {
                return (int)GetValue(SelectedPageIndexProperty);
            }
            set
            {
                SetValue(SelectedPageIndexProperty, value);
            }
        }
        public bool SelectSamplePageCommandEnabled
        {
            get
            {
                return (bool)GetValue(SelectSamplePageCommandEnabledProperty);
            }
            set
            {
                SetValue(SelectSamplePageCommandEnabledProperty, value);
            }
        }
        public bool CustomDataFieldCommandEnabled
        {
            get
            {
                return (bool)GetValue(CustomDataFieldCommandEnabledProperty);
            }
            set
            {
                SetValue(CustomDataFieldCommandEnabledProperty, value);
            }
        }
        public string CurrentTheme
        {
            get
            {
                return (string)GetValue(CurrentThemeProperty);
            }
            set
            {
                SetValue(CurrentThemeProperty, value);
            }
        }

        /// <summary>
        /// Names for choosing a page set, in the same order as pageSets, so an index into one
        /// matches the other.
        /// </summary>
        public RangeObservableCollection<string> PageSetNames { get; } = new RangeObservableCollection<string>();
        public RangeObservableCollection<Page> Pages { get; } = new RangeObservableCollection<Page>();

        /// <summary>
        /// Page sets for the device, indexed by SelectedPageSetIndex. Refresh loads them, and the
        /// field is null until the first Refresh has run.
        /// </summary>
        PageSetRoot[] pageSets;

        readonly CycleComputer cycleComputer;

        bool isActive = false;
        /// <summary>
        /// Each action becomes a parameterless Command, so the caller decides what the commands do;
        /// this class only publishes enabled flags for two of them.
        /// </summary>
        public C005ViewModel(CycleComputer cycleComputer, Action selectPageSetCommandAction, Action selectSamplePageCommandAction, Action customDataFieldCommandAction, Action initPageSetAction, Action selectThemeAction)
        {
            this.cycleComputer = cycleComputer;
            SelectPageSetCommand = new Command(selectPageSetCommandAction);
            SelectSamplePageCommand = new Command(selectSamplePageCommandAction);
            CustomDataFieldCommand = new Command(customDataFieldCommandAction);
            InitPageSetCommand = new Command(initPageSetAction);
            SelectThemeCommand = new Command(selectThemeAction);

            Pages.CollectionChanged += async (sender, e) =>
            {
                if (!isActive)
                {
                    return;
                }
                // Only a Replace of an item rewrites the page set on the device. Adds, removes,
                // moves and resets pass without any write.
                if (e.Action != NotifyCollectionChangedAction.Replace)
                {
                    return;
                }
                // The command flags are rechecked only when the device accepted the updated page
                // set.
                if(await UpdatePageSetAsync())
                {
                    SelectSamplePageCommand_CheckIfCanExecute();
                    CustomDataFieldCommand_CheckIfCanExecute();
                }
            };
        }

        public async Task OnAttachView()
        {
            isActive = true;
            await Refresh();
        }

        public void OnDetachView()
        {
            isActive = false;
        }
        public void InitPageSet()
        {
        }

        /// <summary>
        /// Reloads everything from the device and restores the selection to what the device
        /// reports.
        /// </summary>
        public async Task Refresh()
        {
            if (!isActive)
            {
                return;
            }

            PageSetConfig config = cycleComputer.CretePageSetConfig();
            await config.ReadAndRegisterCurrentPageSetAsync();

            pageSets = PageSetManager.GetPageSets(cycleComputer.DeviceID);
            // Any null entry aborts the reload. The lists and indices keep the previous load,
            // although pageSets already holds the new array.
            if(Array.FindIndex(pageSets, s=>s == null) != -1)
            {
                // データ不正
                System.Console.Error.WriteLine("ページセットデータ不正");
                return ;
            }
            
            // Clearing both indices to -1 first means the assignments below start from -1, so both
            // change handlers return early and nothing is written back to the device.
            SelectedPageSetIndex = -1;
            SelectedPageIndex = -1;
            {
                var names = new List<string>();
                Array.ForEach(pageSets, ps => names.Add(ps.PageSet.Name));
                PageSetNames.ResetItems(names);
            }
            {
                // A negative set number from the device is clamped to 0, the first set.
                var index = Math.Max(config.Value.CurrentPageSetNumber, 0);
                var pages = new List<Page>();
                Array.ForEach(pageSets[index].PageSet.Pages, p => pages.Add(p));
                Pages.ResetItems(pages);
                SelectedPageSetIndex = index;
                CurrentPageSetName = pageSets[index].PageSet.Name;
                {
                    var config2 = cycleComputer.CreateSystemConfig2();
                    // LabelPattern PATTERN1 is shown with the Simple theme text, and any other
                    // pattern with Traditional.
                    CurrentTheme = config2.Value.LabelPattern == LABEL_PATTERN.PATTERN1 ? Resource.AppResources.Simple : Resource.AppResources.Traditional;
                }
                // The device counts pages from 1 and the list from 0: CurrentPageNumber 3 selects
                // index 2, and 0 or less is clamped to index 0.
                int pageIndex = Math.Max(config.Value.CurrentPageNumber - 1, 0);
                SelectedPageIndex = pageIndex;
                SelectSamplePageCommand_CheckIfCanExecute();
                CustomDataFieldCommand_CheckIfCanExecute();
            }
        }

        private void SelectSamplePageCommand_CheckIfCanExecute()
        {
            // The sample page command is enabled whatever page is selected.
            SelectSamplePageCommandEnabled = true;
        }

        private void CustomDataFieldCommand_CheckIfCanExecute()
        {
            // Enabled only when a page is selected and that page's Enable flag is set. An index of
            // -1 gives false without reading Pages.
            CustomDataFieldCommandEnabled = SelectedPageIndex >= 0 ? Pages[SelectedPageIndex].Enable : false;
        }
        /// <summary>
        /// Stores the selected set and the one-based page number on the device; for example,
        /// SelectedPageIndex 0 is sent as page 1. The bool result tells whether the device accepted
        /// it.
        /// </summary>
        private Task<bool> UpdateCurrentPageSetAsync()
        {
            return cycleComputer.CretePageSetConfig().SetCurrentPageSetAsync(SelectedPageSetIndex, SelectedPageIndex + 1);
        }

        /// <summary>
        /// Writes the selected entry of pageSets to the device together with its set index and the
        /// one-based page number, and returns whether the write was accepted.
        /// </summary>
        private Task<bool> UpdatePageSetAsync()
        {
            return cycleComputer.CretePageSetConfig().SetPageSet(pageSets[SelectedPageSetIndex], SelectedPageSetIndex, SelectedPageIndex + 1);
        }


    }
}

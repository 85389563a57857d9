/*
 * Backs a page that lists the map regions of one continent, marks which of them are already on the
 * device, and lets the user pick regions to send to the cycle computer. The constructor only wires
 * the commands and the title. InitializeLocalData must run next: it reads the cached map
 * catalogue, builds the rows and their code index, merges in the downloaded-map records, and
 * computes the free space and the pending total. Tapping a row toggles its selection and
 * recomputes the total. The download command chooses all-regions or selected-regions mode, checks
 * the count and the free space, and asks the user to confirm. It then passes table rows to the
 * device's downloaded-maps store and acts on the returned error code, closing or redirecting the
 * navigation stack on success.
 */
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.CycleComputer.Config.Map;
using DeviceApp.Properties;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using Rg.Plugins.Popup.Services;

using CacheDataProvider.Map;
using CacheDataProvider.Table;

using Xamarin.Forms;

using DeviceApp.Model.CycleComputer;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Linq;

using Region = CacheDataProvider.Map.Region;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand; each list row raises its own change events
    /// through the nested item class.
    /// </summary>
    class C013ViewModel : INotifyPropertyChanged
    {
        #region Constructor

        /// <summary>
        /// The view is called back to change the download button caption each time the selection
        /// total is recomputed, so it must be set before InitializeLocalData runs.
        /// </summary>
        private View.C013 C013;

        /// <summary>
        /// Only the commands and the title are set up here; the list stays empty and FreeSpace
        /// stays 0 until InitializeLocalData is called.
        /// </summary>
        public C013ViewModel(View.C013 c013, INavigation navigation, string ContinentCode)
        {
            C013 = c013;
            Navigation = navigation;
            TargetContinentCode = ContinentCode;

            SetTitle();

            CmdClose = new Command(async () =>
            {
                // Closing pops the modal page by its type through the shared navigation helper.
                await NavigationU.SafePopModalAsync(Navigation, typeof(View.C013));
            });

            CmdDownloadAll = new Command(() => {
                // DownloadHandler chooses between the all-regions and the selected-regions
                // download from the current selection.
                DownloadHandler();
            });

            CmdOnTappedListItem = new Command<DownloadRegionListItem>((DownloadRegionListItem item) => {
                OnItemTappedMapList(item);
            });
        }

        /// <summary>
        /// Order matters here: the rows must exist before the total is computed, because
        /// UpdateSelectedTotalFileSize sums over DownloadRegionItemList.
        /// </summary>
        public void InitializeLocalData()
        {
            CacheDataProvider.Map.Map Maps = App.GetSyvoTorAccessor().GetCacheMaps();

            UpdateDownloadRegionList(Maps.Continents);

            // The device's available size is multiplied by 1,048,576, so 2 becomes 2,097,152; the
            // result is compared with summed OriginalFileSize values before any download starts.
            FreeSpace = CycleComputer.CreateAvailableMapSize().Value.AvailableSize * 1024L * 1024L;

            UpdateSelectedTotalFileSize();
        }
        #endregion Constructor
        #region Property

        /// <summary>
        /// Starting with an empty handler keeps the event non-null, so the invoke below always has
        /// a target.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private INavigation Navigation { get; }

        private string TargetContinentCode { get; set; }

        private string pageTitle;
        public string PageTitle
        {
            get { return pageTitle; }
            set
            {
                if (value != this.pageTitle)
                {
                    this.pageTitle = value;
                    this.OnPropertyChanged(nameof(this.PageTitle));
                }
            }
        }

        /// <summary>
        /// The setter raises a change for TextTotalDownloadSize and not for this property, so
        /// listeners of the formatted text are refreshed.
        /// </summary>
        public long TotalDownloadSize
        {
            get { return this.TotalDownloadSizePrivate; }
            set
            {
                if (this.TotalDownloadSizePrivate != value)
                {
                    this.TotalDownloadSizePrivate = value;
                    this.OnPropertyChanged(nameof(this.TextTotalDownloadSize));
                }
            }
        }

        private long TotalDownloadSizePrivate;
        public string TextTotalDownloadSize => DataSizeFormatter.Format(TotalDownloadSize);

        private long freeSpace;

        /// <summary>
        /// Private, so only FreeSpaceText is exposed; for that reason its setter notifies
        /// FreeSpaceText.
        /// </summary>
        private long FreeSpace
        {
            get { return freeSpace; }
            set
            {
                if (freeSpace != value)
                {
                    freeSpace = value;
                    this.OnPropertyChanged(nameof(this.FreeSpaceText));
                }
            }
        }
        /// <summary>
        /// Returns an empty string when FreeSpace is negative; 0 and above are formatted into the
        /// localized free-space template.
        /// </summary>
        public string FreeSpaceText
        {
            get
            {
                string Text = "";
                if (0 <= FreeSpace)
                {
                    Text = string.Format(AppResources.C010FreeSpace, DataSizeFormatter.Format(FreeSpace));
                }
                return Text;
            }
        }

        public ICommand CmdClose { get; }

        public ICommand CmdDownloadAll { get; }

        #region DownloadRegionList
        /// <summary>
        /// Read once from the application properties when the view model is created; the as cast
        /// yields null if the stored object has another type.
        /// </summary>
        private DeviceApp.Model.CycleComputer.CycleComputer CycleComputer = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as DeviceApp.Model.CycleComputer.CycleComputer;
        public ObservableCollection<DownloadRegionListItem> DownloadRegionItemList { get; } = new ObservableCollection<DownloadRegionListItem>();
        /// <summary>
        /// Maps the region part of a code (after the slash) to its row, so each downloaded-map
        /// record is matched with one lookup.
        /// </summary>
        private Dictionary<string, DownloadRegionListItem> DicDownloadRegionItemIndex = new Dictionary<string, DownloadRegionListItem>();
        private readonly Dictionary<string, DownloadedMap> DicDownloadedMapIndex = new Dictionary<string, DownloadedMap>();
        public ICommand CmdOnTappedListItem { get; }

        /// <summary>
        /// One row of the region list, holding the catalogue size and version and, once matched to
        /// a record, the downloaded size and version.
        /// </summary>
        public class DownloadRegionListItem : INotifyPropertyChanged
        {
            public string ContinentCode { get; set; }
            public string RegionCode { get; set; }
            /// <summary>
            /// Joins continent and region with a slash, so ContinentCode "A" with RegionCode "B"
            /// gives "A/B"; without a region code the continent alone is returned, and without a
            /// continent the region alone.
            /// </summary>
            public string MapCode
            {
                get
                {
                    string MapCode = ContinentCode ?? "";
                    if (!string.IsNullOrEmpty(RegionCode))
                    {
                        MapCode = !string.IsNullOrEmpty(MapCode) ? MapCode + "/" + RegionCode : RegionCode;
                    }
                    return MapCode;
                }
            }

            public string RegionName { get; set; }
            public long DownloadFileSize { get; set; }

            public string DownloadVersion { get; set; }
            public long OriginalFileSize { get; set; }

            public string OriginalVersion { get; set; }

            private bool IsDownloadedprivate;
            /// <summary>
            /// Raises a notice on every set, even when the value is unchanged.
            /// </summary>
            public bool IsDownloaded
            {
                get { return IsDownloadedprivate; }
                set
                {
                    IsDownloadedprivate = value;
                    OnPropertyChanged(nameof(IsDownloaded));
                }
            }

            private bool IsSelectedPrivate;

            /// <summary>
            /// Only a real change raises a notice, and that notice is for SelectionImageSource,
            /// which depends on the selection.
            /// </summary>
            public bool IsSelected
            {
                get
                {
                    return IsSelectedPrivate;
                }
                set
                {
                    if (IsSelectedPrivate != value)
                    {
                        IsSelectedPrivate = value;
                        OnPropertyChanged(nameof(SelectionImageSource));
                    }
                }
            }

            public string SelectionImageSource
            {
                get
                {
                    // A downloaded row never shows the check mark, even when IsSelected is true.
                    return IsSelected && !this.IsDownloaded ? "Check.png" : "";
                }
            }

            public string MapInfoText
            {
                get
                {
                    // A downloaded row shows only the size of the stored file; any other row shows
                    // the catalogue version and size, such as "Ver.3/" followed by the formatted
                    // size.
                    return IsDownloaded ? DataSizeFormatter.Format(this.DownloadFileSize) : $"Ver.{this.OriginalVersion}/{DataSizeFormatter.Format(this.OriginalFileSize)}";
                }
            }
            public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };
            protected void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// A region code such as "A/B" keeps only "B" as RegionCode, a code with more segments
            /// keeps only its second one, and a code with no slash is used whole. Split always
            /// returns at least one element, so the second branch covers every code without a
            /// slash. RegionName is then translated from the combined MapCode.
            /// </summary>
            public DownloadRegionListItem(Region reg)
            {
                ContinentCode = reg.ContinentCode;
                string[] splitCode = reg.Code.Split('/');
                if (1 < splitCode.Length)
                {
                    RegionCode = splitCode[1];
                }
                else if (0 < splitCode.Length)
                {
                    RegionCode = splitCode[0];
                }
                RegionName = Translator.Map(MapCode);
                OriginalFileSize = reg.FileSize;
                OriginalVersion = reg.Version;
            }

            /// <summary>
            /// Builds the record handed to the download store from catalogue values, filling the
            /// ContinentName and AreaName fields that UpdateDownloadRegionList uses to match
            /// downloaded records.
            /// </summary>
            internal DownloadedMapsTable CreateTable()
            {
                return new DownloadedMapsTable()
                {
                    ContinentName = this.ContinentCode,
                    AreaName = this.RegionCode,
                    Version = this.OriginalVersion,
                    FileSize = this.OriginalFileSize
                };
            }

        }

        #endregion DownloadRegionList

        #endregion Property

        #region Method

        /// <summary>
        /// Stays null when the device returns no downloaded-maps object, and then no row is marked
        /// as downloaded.
        /// </summary>
        private IReadOnlyList<DownloadedMap> ListDownloadedMapInfo = null;

        /// <summary>
        /// Reads the server setting on each call; when it equals VERI, the translated continent
        /// name gets a " (veri)" suffix.
        /// </summary>
        public void SetTitle()
        {
            if (Model.SyvoTor.SyvoTorAccessor.ServerForCredentialFunctions == Model.SyvoTor.SyvoTorAccessor.SOURSE_SERVER.VERI)
            {
                PageTitle = Translator.Map(TargetContinentCode) + " (veri)";
            }
            else
            {
                PageTitle = Translator.Map(TargetContinentCode);
            }
        }

        #region DownloadRegionList
        /// <summary>
        /// Rebuilds the rows from scratch. It fetches the downloaded-map records first, clears the
        /// list and the index, and creates rows only for the continent whose code equals
        /// TargetContinentCode. It then merges the records into those rows by region code.
        /// </summary>
        private void UpdateDownloadRegionList(IList<Continent> Continents)
        {
            var DowndloadedMaps = CycleComputer.CreateDownloadedMaps();
            this.ListDownloadedMapInfo = DowndloadedMaps?.GetDownloadedMapFromDb();

            DownloadRegionItemList.Clear();
            DicDownloadRegionItemIndex.Clear();
            foreach (var continent in Continents)
            {
                if (TargetContinentCode == continent.Code)
                {
                    foreach (var reg in continent.Regions)
                    {
                        DownloadRegionListItem item = new DownloadRegionListItem(reg);
                        DownloadRegionItemList.Add(item);

                        // Dictionary.Add throws if two regions of the continent share the same
                        // region part, so region codes must be unique within one continent.
                        DicDownloadRegionItemIndex.Add(item.RegionCode, item);
                    }
                }
            }

            if (ListDownloadedMapInfo != null)
            {
                foreach (var info in ListDownloadedMapInfo)
                {
                    string continentname = info.Value.ContinentName;
                    string areaname = info.Value.AreaName;

                    // A record applies only when its continent matches and its area name is a
                    // region code in this list; every other record is ignored.
                    if (TargetContinentCode == continentname && DicDownloadRegionItemIndex.ContainsKey(areaname))
                    {
                        DicDownloadRegionItemIndex[areaname].DownloadFileSize = info.Value.FileSize;
                        DicDownloadRegionItemIndex[areaname].DownloadVersion = info.Value.Version;
                        DicDownloadRegionItemIndex[areaname].IsDownloaded = true;
                    }
                }
            }
        }
        #endregion DownloadRegionList

        #region OnBtnTapped

        #region DownloadRegionList
        private void OnItemTappedMapList(DownloadRegionListItem item)
        {
            // Downloaded rows cannot be selected, which keeps them out of every selected total.
            if (item.IsDownloaded) { return; }

            item.IsSelected = !item.IsSelected;

            UpdateSelectedTotalFileSize();
        }
        #endregion DownloadRegionList

        #endregion EventHandler

        #region その他メソッド

        #region DownloadRegionList
        /// <summary>
        /// With nothing selected the page is in download-all mode, and the total covers every row
        /// not yet downloaded; otherwise it covers only the selected rows not yet downloaded. For
        /// example, sizes 10, 20 and 30 with the 20 already downloaded give 40 with no selection,
        /// and 30 after selecting only the third row.
        /// </summary>
        private void UpdateSelectedTotalFileSize()
        {
            bool DownloadAll = true;
            foreach (DownloadRegionListItem item in DownloadRegionItemList)
            {
                if (item.IsSelected)
                {
                    DownloadAll = false;
                }
            }

            long TotalFileSize = 0;
            if (DownloadAll)
            {
                C013.SetDownloadButtonText(AppResources.C013DownloadMapAll);
                foreach (DownloadRegionListItem item in DownloadRegionItemList)
                {
                    if (!item.IsDownloaded)
                    {
                        TotalFileSize += item.OriginalFileSize;
                    }
                }
            }
            else
            {
                C013.SetDownloadButtonText(AppResources.C013DownloadMapSelect);

                foreach (DownloadRegionListItem item in DownloadRegionItemList)
                {
                    if (item.IsSelected && !item.IsDownloaded)
                    {
                        TotalFileSize += item.OriginalFileSize;
                    }
                }
            }

            TotalDownloadSize = TotalFileSize;
        }

        /// <summary>
        /// Collects the selected rows that are not yet downloaded. It stops with a message if none
        /// remain or if their summed size exceeds FreeSpace, and otherwise asks for confirmation
        /// before starting. Being async void, it returns control to DownloadHandler before the
        /// prompt is answered.
        /// </summary>
        private async void DownloadSelectRegionAsync()
        {
            long TotalFileSize = 0;
            IList<DownloadedMapsTable> downloadMap = new List<DownloadedMapsTable>();
            foreach (DownloadRegionListItem item in DownloadRegionItemList)
            {
                if (!item.IsSelected || item.IsDownloaded) { continue; }

                downloadMap.Add(item.CreateTable());

                TotalFileSize += item.OriginalFileSize;
            }

            if (downloadMap.Count <= 0)
            {
                PopupUtility.PushAndRemovePage(AppResources.C013NoMapDownload, false);
                return;
            }

            if (FreeSpace < TotalFileSize)
            {
                PopupUtility.PushAndRemovePage(AppResources.C011StorageSpaceInsufficient, false);
                return;
            }

            string MessageText = "";
            if (downloadMap.Count == 1)
            {
                // A single map is named in the prompt by its translated continent/area code;
                // several maps are reported by their count.
                string MapCode = downloadMap[0].ContinentName + "/" + downloadMap[0].AreaName;
                MessageText = string.Format(AppResources.C013ConfirmDownloadMapArea, Translator.Map(MapCode));
            }
            else
            {
                MessageText = string.Format(AppResources.C013ConfirmDownloadMapCount, downloadMap.Count);
            }

            if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", MessageText, AppResources.S004Download, AppResources.Cancel))
            {
                DownloadMapAsync(downloadMap);
            }
        }
        #endregion DownloadRegionList

        /// <summary>
        /// Uses the same rule as UpdateSelectedTotalFileSize: any selected row switches to the
        /// selected-only path, so the button caption and the action agree.
        /// </summary>
        private void DownloadHandler()
        {
            bool IsDownloadAll = true;
            foreach (DownloadRegionListItem item in DownloadRegionItemList)
            {
                if (item.IsSelected)
                {
                    IsDownloadAll = false;
                    break;
                }
            }

            if (IsDownloadAll)
            {
                DownloadRegionAllAsync();
                return;
            }

            DownloadSelectRegionAsync();
        }

        /// <summary>
        /// Gathers every row not yet downloaded, whatever its selection; the confirmation names the
        /// whole continent rather than a count.
        /// </summary>
        private async void DownloadRegionAllAsync()
        {
            long TotalFileSize = 0;
            IList<DownloadedMapsTable> downloadMap = new List<DownloadedMapsTable>();
            foreach (DownloadRegionListItem item in DownloadRegionItemList)
            {
                if (item.IsDownloaded) { continue; }

                downloadMap.Add(item.CreateTable());
                TotalFileSize += item.OriginalFileSize;
            }

            if (downloadMap.Count <= 0)
            {
                PopupUtility.PushAndRemovePage(AppResources.C013NoMapDownload, false);
                return;
            }

            if (FreeSpace < TotalFileSize)
            {
                PopupUtility.PushAndRemovePage(AppResources.C011StorageSpaceInsufficient, false);
                return;
            }

            if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", string.Format(AppResources.C013ConfirmDownloadMapArea, Translator.Map(TargetContinentCode)), AppResources.S004Download, AppResources.Cancel))
            {
                DownloadMapAsync(downloadMap);
            }
        }

        private async void DownloadMapAsync(IList<DownloadedMapsTable> downloadMap)
        {
            // The busy indicator goes up before the store call and comes down after it returns, so
            // it covers the whole AddAsync wait.
            await PopupNavigation.Instance.PushAsync(new ActiveIndicator(), false);

            var DowndloadedMaps = CycleComputer.CreateDownloadedMaps();
            var result = await DowndloadedMaps.AddAsync(downloadMap);

            await PopupNavigation.Instance.PopAsync();

            // Success and logging each show a popup whose callback closes this page. A Wi-Fi
            // connection failure offers the C026 page, or ends with a failure popup if the user
            // declines. Any other code is logged as a warning and shows the failure popup.
            switch (result)
            {
                case DeviceApp.Model.BLE.CycleComputer.ERROR_CODE.NO_ERROR:
                    PopupUtility.PushAndRemovePage(AppResources.C013DownloadMapStart + "\n" + AppResources.RestartCA600AfterCompleted,
                            async () =>
                            {
                                CloseThisView();
                            }, false);
                    break;
                case DeviceApp.Model.BLE.CycleComputer.ERROR_CODE.LOGGING:
                    PopupUtility.PushAndRemovePage(AppResources.CannotChangeInLogging, async () => { CloseThisView(); }, true);
                    break;
                case DeviceApp.Model.BLE.CycleComputer.ERROR_CODE.CONNECTION_FAILED:
                    if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", AppResources.C011ConnectingWifiFailed, AppResources.OK, AppResources.Cancel))
                    {
                        await NavigationU.SafePushModalAsync(Navigation, new C026(true, AppResources.Done));
                    }
                    else
                    {
                        PopupUtility.PushAndRemovePage(AppResources.C011DwonloadMapFailed, false);
                    }
                    break;


                default:
                    Logger.W("Map Download Error(" + result.ToString() + ")");
                    PopupUtility.PushAndRemovePage(AppResources.C011DwonloadMapFailed, false);
                    break;
            }
        }

        private void CloseThisView()
        {
            // Navigation changes are marshalled onto the main thread, since the callers are popup
            // callbacks.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (false == WizardManage.IsWizardRunning)
                {
                    // Outside the wizard, the modal is popped only when the navigation stack is
                    // non-empty.
                    if (0 < this.Navigation.NavigationStack.Count)
                    {
                        await NavigationU.SafePopModalAsync(Navigation, typeof(View.C013));
                    }
                }
                else
                {
                    // PopAsyncでC010のOnAppearingが動くと、C010に与えられているプロパティを取っ払ってしまう
                    // 上記の動作抑止用フラグ
                    C010.IgnoreOnAppearing = true;
                    // Inside the wizard, C013 and then C012 are removed and C015 is pushed; the
                    // flag is cleared only after the push completes.
                    NavigationU.SafePopAsync(Navigation, typeof(View.C013));
                    NavigationU.SafePopAsync(Navigation, typeof(View.C012));
                    await NavigationU.SafePushAsync(Navigation, new C015());
                    C010.IgnoreOnAppearing = false;
                }
            });
        }
        #endregion その他メソッド
        #endregion Method
    }

}

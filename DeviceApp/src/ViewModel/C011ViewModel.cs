/*
 * Shows the map regions installed on the cycle computer for one continent, with each region's
 * installed version and size, marks regions whose server version is newer, and lets the user
 * update one region, delete one region, or delete every region of the continent. On appearing, the
 * map catalog comes from the cache; when the cache is empty and the service is not in maintenance,
 * it is fetched from the server, and the installed-map records are then read from the device
 * instead of the local database. The bound list and a dictionary keyed by map code are rebuilt
 * together and hold the same item instances. Each device operation first reads device status and
 * stops if the device is logging, then reports the outcome in a popup; on success or logging the
 * page closes.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using DeviceApp.View.Popup;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer.Config.Map;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using CacheDataProvider.Map;
using DeviceApp.Model.SyvoTor;
using DeviceApp.View;
using System.ComponentModel;
using System.Windows.Input;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// Page state for one continent's installed regions; all list and storage figures depend on
    /// UpdateManageRegionListAsync having run first.
    /// </summary>
    class C011ViewModel : INotifyPropertyChanged
    {
        INavigation Navigation;
        /// <summary>
        /// Continent code this page is filtered to; installed records and catalog continents with
        /// any other code are skipped.
        /// </summary>
        string TargetContinentCode;

        public ObservableCollection<ManageRegionListItem> ManageRegionItemList { get; } = new ObservableCollection<ManageRegionListItem>();
        /// <summary>
        /// Index from MapCode ("continent/region") to the same item objects held in
        /// ManageRegionItemList, so catalog data can be merged and deleted items found without
        /// scanning the list.
        /// </summary>
        private Dictionary<string, ManageRegionListItem> DicManageRegionItemIndex = new Dictionary<string, ManageRegionListItem>();

        string pageTitle;

        long TotalDownloadedSizePrivate;

        /// <summary>
        /// start viewmodel
        /// </summary>
        public C011ViewModel(INavigation navigation, string ContinentCode)
        {
            this.Navigation = navigation;
            // The target device is taken from application properties set before this page opens;
            // the "as" cast yields null if the entry is not a CycleComputer.
            CycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as DeviceApp.Model.CycleComputer.CycleComputer;
            TargetContinentCode = ContinentCode;
            SetTitle();

            CmdClose = new Command(async () =>
            {
                await NavigationU.SafePopModalAsync(Navigation, typeof(C011));
            });

            // DeleteRegionAllAsync is async void, so the command returns at once and the deletion
            // flow continues on its own.
            CmdDeleteAll = new Command(() =>{
                DeleteRegionAllAsync();
            });

            CmdOnSelectDeleteRegion = new Command<ManageRegionListItem>(async (item) =>
            {
                await DeleteRegionAsync(item); // list is updated in this function
            });

            CmdUpdateRegion = new Command<ManageRegionListItem>((item) =>
            {
                // UpdateRegionAsync is also async void and is not awaited; its popups and device
                // calls run after the command has returned.
                UpdateRegionAsync(item);
            });

        }

        /// <summary>
        /// Chooses the catalog and record sources, then builds the list and storage figures;
        /// UpdateStorageInfo must follow the list build because it sums the list items.
        /// </summary>
        public async Task OnAppearing()
        {
            OriginalMapInfo = App.GetSyvoTorAccessor().GetCacheMaps();

            // An empty continent collection is handled the same way as a missing catalog.
            if (OriginalMapInfo == null || OriginalMapInfo.Continents.Count <= 0)
            {
    
                    if (SyvoTorAccessor.IsMaintenanceNow == false)
                    {
                        // Fresh server data is paired with getFromCycleComputer = true, so
                        // installed records are read from the device rather than the local
                        // database.
                        OriginalMapInfo = await SyvoTorViewModel.GetMapAsync(true);
                        await UpdateManageRegionListAsync(OriginalMapInfo.Continents, true);
                        UpdateStorageInfo();
                    }
                    else
                    {
                        await UpdateManageRegionListAsync(OriginalMapInfo.Continents, false);
                        UpdateStorageInfo();
                    }
            }
            else
            {
                await UpdateManageRegionListAsync(OriginalMapInfo.Continents, false);
                UpdateStorageInfo();
            }

        }

        /// <summary>
        /// Re-adds the same item instances after clearing, so bound views receive a Reset
        /// notification followed by one Add per item; the temporary copy keeps the items while the
        /// collection is empty.
        /// </summary>
        public void OnDisappearing()
        {
            //遷移タイミングによって更新が漏れないように循環参照を解消しておく
            ObservableCollection<ManageRegionListItem> cache = new ObservableCollection<ManageRegionListItem>();
            foreach (var item in ManageRegionItemList)
            {
                cache.Add(item);
            }
            ManageRegionItemList.Clear();
            foreach (var item in cache)
            {
                ManageRegionItemList.Add(item);
            }
        }
        public void OnResume()
        {
            // Re-evaluates the title so that the " (veri)" suffix matches the current credential
            // server setting.
            SetTitle();
        }

        public string PageTitle
        {
            get => pageTitle;
            set
            {
                // Notifies only on an actual change, which avoids redundant UI refreshes when
                // SetTitle produces the same text.
                if (value != pageTitle)
                {
                    pageTitle = value;
                    OnPropertyChanged("PageTitle");
                }
            }
        }

        /// <summary>
        /// Builds the title from the translated continent name and appends " (veri)" only when the
        /// credential server is VERI.
        /// </summary>
        private void SetTitle()
        {
            if (SyvoTorAccessor.ServerForCredentialFunctions == SyvoTorAccessor.SOURSE_SERVER.VERI)
            {
                PageTitle = Translator.Map(TargetContinentCode) + " (veri)";
                return;
            }

            PageTitle = Translator.Map(TargetContinentCode);
        }

        public long TotalDownloadedSize
        {
            get => TotalDownloadedSizePrivate;
            set
            {
                if (TotalDownloadedSizePrivate != value)
                {
                    TotalDownloadedSizePrivate = value;
                    // Raises the change for TextTotalDownloadedSize, not for this property,
                    // because the formatted text is what changes on screen.
                    OnPropertyChanged("TextTotalDownloadedSize");
                }
            }
        }

        public string FreeSpaceText
        {
            get
            {
                string result = "";
                // A negative remaining size yields an empty string; zero is still formatted and
                // shown as free space.
                if (StorageRemainingSize >= 0)
                {
                    result = string.Format(Resource.AppResources.C010FreeSpace, DataSizeFormatter.Format(StorageRemainingSize));
                }
                return result;
            }
        }

        public string TextTotalDownloadedSize { get => DataSizeFormatter.Format(TotalDownloadedSize); }

        bool isDeviceDownloading;
        /// <summary>
        /// Setting this raises no change notification.
        /// </summary>
        public bool IsDeviceDownloading { get => isDeviceDownloading; set => isDeviceDownloading = value; }
        CacheDataProvider.Map.Map OriginalMapInfo;
        long storageRemainingSize;
        DeviceApp.Model.CycleComputer.CycleComputer CycleComputer;
        /// <summary>
        /// Installed-map records from the last list build, from either the device or the local
        /// database; null when no source returned records. UpdateRegionAsync searches these cached
        /// records.
        /// </summary>
        IReadOnlyList<DownloadedMap> ListDownloadedMapInfo;

        /// <summary>
        /// Free space on the device in bytes; private, but its setter notifies FreeSpaceText.
        /// </summary>
        private long StorageRemainingSize
        {
            get => storageRemainingSize;
            set
            {
                if (storageRemainingSize != value)
                {
                    storageRemainingSize = value;
                    OnPropertyChanged("FreeSpaceText");
                }
            }
        }

        /// <summary>
        /// Recomputes free space and the installed total; every path that changes the list calls it
        /// afterward.
        /// </summary>
        private void UpdateStorageInfo()
        {
            AvailableMapSize storageInfo = CycleComputer.CreateAvailableMapSize();
            // AvailableSize is scaled by 1024 twice; for example, 300 becomes 314,572,800.
            this.StorageRemainingSize = (storageInfo.Value.AvailableSize * 1024L * 1024L);

            long pTotalDownloadedSize = 0;
            // The total covers only the items currently listed, so it reflects this continent
            // alone.
            foreach (var item in this.ManageRegionItemList)
            {
                pTotalDownloadedSize += item.DownloadedFileSize;
            }
            this.TotalDownloadedSize = pTotalDownloadedSize;
        }

        /// <summary>
        /// Rebuilds the list in three passes: installed records for the target continent become
        /// items, the catalog adds server size and version to matching items, then each item's
        /// update flag is set.
        /// </summary>
        private async Task UpdateManageRegionListAsync(IList<Continent> Continents, bool getFromCycleComputer)
        {
            // Reset first so that, if no record source is available, the field stays null and the
            // method returns early.
            this.ListDownloadedMapInfo = null;
            // Downloading Area
            var downloadedMaps = CycleComputer.CreateDownloadedMaps();
            if (downloadedMaps != null)
            {
                if (getFromCycleComputer == true)
                {
                    this.ListDownloadedMapInfo = await downloadedMaps.GetDownloadedMapConfigs();
                }
                else
                {
                    this.ListDownloadedMapInfo = downloadedMaps.GetDownloadedMapFromDb();
                }
            }
            // Returning before Clear leaves the previous list and index untouched when no records
            // could be read.
            if (this.ListDownloadedMapInfo == null)
            {
                Logger.D("No downloaded map. Skip update list.");
                return;
            }
            // List and index are cleared together so they never refer to different item sets.
            ManageRegionItemList.Clear();
            DicManageRegionItemIndex.Clear();
            foreach (var item in ListDownloadedMapInfo)
            {
                string ContinentCode = item.Value.ContinentName;
                string RegionCode = item.Value.AreaName;
                if (ContinentCode != TargetContinentCode)
                {
                    continue;
                }
                var markItem = new ManageRegionListItem() {
                    ContinentCode = TargetContinentCode,
                    RegionCode = RegionCode,
                    DownloadedFileSize = item.Value.FileSize,
                    DownloadVersion = item.Value.Version
                };
                markItem.RegionName = Translator.Map(markItem.MapCode);
                ManageRegionItemList.Add(markItem);
                // The indexer overwrites on a repeated map code, so the dictionary keeps the last
                // item while the list keeps both.
                DicManageRegionItemIndex[markItem.MapCode] = markItem;
            }

            foreach (var item in Continents)
            {
                if (item.Code != TargetContinentCode)
                {
                    continue;
                }

                foreach (var region in item.Regions)
                {
                    // Built in the same "continent/region" form as MapCode so catalog regions line
                    // up with installed items.
                    string mapCode = region.ContinentCode + "/" + region.Code;
                    if (DicManageRegionItemIndex.ContainsKey(mapCode))
                    {
                        var targetListItem = DicManageRegionItemIndex[mapCode];
                        targetListItem.OriginalFileSize = region.FileSize;
                        targetListItem.OriginalVersion = region.Version;
                    }
                }
            }

            // Items that matched no catalog region keep a null OriginalVersion and are flagged as
            // having no update.
            foreach (var item in ManageRegionItemList)
            {
                bool hasNewUpdate = false;
                if (String.IsNullOrEmpty(item.DownloadVersion) == false && String.IsNullOrEmpty(item.OriginalVersion) == false)
                {
                    // Dots are removed and the remaining digits are compared as integers; "1.2.3"
                    // becomes 123 and "1.3.0" becomes 130, so 123 < 130 sets the flag.
                    hasNewUpdate = int.Parse(item.DownloadVersion.Replace(".", "")) < int.Parse(item.OriginalVersion.Replace(".", ""));
                }
                item.IsUpdateArrival = hasNewUpdate;
            }
        }

        public ICommand CmdClose { get; }
        public ICommand CmdDeleteAll { get; }
        public ICommand CmdOnSelectDeleteRegion { get; }
        public ICommand CmdUpdateRegion { get; }

        /// <summary>
        /// Runs the single-region update: space check, user confirmation, then the device update
        /// under a busy indicator, followed by a popup chosen from the result.
        /// </summary>
        private async void UpdateRegionAsync(ManageRegionListItem item)
        {
            // 1. 容量チェック
            long expectedDownloadFileSize = item.OriginalFileSize - item.DownloadedFileSize;
            // The extra space needed is the server size minus the installed size; with 500 and 400
            // it is 100, and remaining space must be strictly greater than this to continue.
            if (StorageRemainingSize <= expectedDownloadFileSize)
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmPopup(Resource.AppResources.C011StorageSpaceInsufficient));
                return;
            }

            // 2. ダウンロード開始ポップアップ表示 (Go:ok / Cancel:戻る)
            string strShowText = "";
            string strMapCode = item.ContinentCode + "/" + item.RegionCode;
            strShowText = string.Format(Resource.AppResources.C013ConfirmDownloadMapArea, Translator.Map(strMapCode));
            // DisplayAlert returns true when the Download button is pressed.
            var result = await Application.Current.MainPage.DisplayAlert("", strShowText, Resource.AppResources.S004Download, Resource.AppResources.Cancel);
            if (result == false)
            {
                return;
            }

            // 3. サイコン通信できるか (Go:次へ / Cancel:戻る)
            ERROR_CODE ResultUpdate = ERROR_CODE.UNKNOWN_ERROR;
            await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
            {
                // ログ中か
                var ret = await CycleComputer.ReadDeviceStatusAsync();
                // A null status counts as not logging, so the update is still attempted.
                if (ret?.IsLogging == true)
                {
                    ResultUpdate = ERROR_CODE.LOGGING;
                    return;
                }
                if (ListDownloadedMapInfo != null)
                {
                    foreach (var pDownloadMapInfo in ListDownloadedMapInfo)
                    {
                        string areaCodeCandidate = pDownloadMapInfo.Value.ContinentName + "/" + pDownloadMapInfo.Value.AreaName;
                        if (item.MapCode == areaCodeCandidate == true)
                        {
                            // The record's version is set to the server version before
                            // UpdateAsync, so the update targets the newer version.
                            pDownloadMapInfo.Value.Version = item.OriginalVersion;
                            ResultUpdate = await pDownloadMapInfo.UpdateAsync();
                            break;
                        }
                    }
                }

            });

            switch (ResultUpdate)
            {
                case ERROR_CODE.NO_ERROR:
                    await ShowPopupAndReturnC001(Resource.AppResources.C013DownloadMapStart+ "\n" + Resource.AppResources.RestartCA600AfterCompleted); // map update is started --> return to C001
                    break;
                case ERROR_CODE.LOGGING:
                    await ShowPopupAndReturnC001(Resource.AppResources.CannotChangeInLogging);
                    break;
                case ERROR_CODE.CONNECTION_FAILED:
                    // Not connected to bike computer wifi
                    // if OK is tapped, go to C026 wifi selection page
                    if (await Application.Current.MainPage.DisplayAlert("", Resource.AppResources.C011ConnectingWifiFailed, Resource.AppResources.OK, Resource.AppResources.Cancel))
                    {
                        // The wifi selection page is pushed modally; this page stays open
                        // underneath.
                        await NavigationU.SafePushModalAsync(Navigation, new C026(true, Resource.AppResources.Done));
                    }
                    else
                    {
                        PopupUtility.PushAndRemovePage(Resource.AppResources.C011UpdateMapFailed);
                    }
                    break;
                default:
                    Logger.W("Map Download Error(" + ResultUpdate.ToString() + ")");
                    PopupUtility.PushAndRemovePage(Resource.AppResources.C011UpdateMapFailed);
                    break;
            }
        }

        /// <summary>
        /// Deletes one region after confirmation. Unlike the update flow, it reads installed
        /// records fresh from the device instead of using the cached field.
        /// </summary>
        private async Task DeleteRegionAsync(ManageRegionListItem item)
        {
            Logger.D("Start Delete Map for " + item.MapCode);
            // 1. ユーザーにダウンロード地域を削除するか確認する (Delete / Cancel)
            var result = await Application.Current.MainPage.DisplayAlert("", string.Format(Resource.AppResources.C011ConfirmDeleteMapArea, item.RegionName), Resource.AppResources.Delete, Resource.AppResources.Cancel);
            if (result == false)
            {
                Logger.D("Map Deleting is User Canceled.");
                return;
            }

            // 2. サイコン通信できるか (Ok / Cancel)
            ERROR_CODE ResultDelete = ERROR_CODE.UNKNOWN_ERROR;
            await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
            {
                ResultDelete = ERROR_CODE.UNKNOWN_ERROR;
                var ret = await CycleComputer.ReadDeviceStatusAsync();
                if (ret?.IsLogging == true)
                {
                    ResultDelete = ERROR_CODE.LOGGING;
                    return;
                }

                var downloadedMaps = CycleComputer.CreateDownloadedMaps();
                // This local variable shadows the field, so the cached ListDownloadedMapInfo is
                // not refreshed here.
                var ListDownloadedMapInfo = await downloadedMaps.GetDownloadedMapConfigs();
                if (ListDownloadedMapInfo != null)
                {
                    foreach (var pDownloadMapInfo in ListDownloadedMapInfo)
                    {
                        string areaCodeCandidate = pDownloadMapInfo.Value.ContinentName + "/" + pDownloadMapInfo.Value.AreaName;
                        if (item.MapCode == areaCodeCandidate == true)
                        {
                            ResultDelete = await pDownloadMapInfo.DeleteAsync();
                            break;
                        }
                    }
                }

            });

            switch (ResultDelete)
            {
                case ERROR_CODE.NO_ERROR:
                    //指定の地域は削除に成功するのでやうリストから削除
                    var deleteListItem = DicManageRegionItemIndex[item.MapCode];
                    ManageRegionItemList.Remove(deleteListItem);
                    DicManageRegionItemIndex.Remove(item.MapCode);
                    UpdateStorageInfo();
                    await ShowPopupAndReturnC001(Resource.AppResources.C011MapDeleted + "\n" + Resource.AppResources.RestartCA600AfterCompleted); // map delete is success
                    break;
                case ERROR_CODE.LOGGING:
                    await ShowPopupAndReturnC001(Resource.AppResources.CannotChangeInLogging); 
                    break;
                default:
                    //削除に失敗した場合は、次の操作を促すためにページ遷移してリトライしてもらう
                    PopupUtility.PushAndRemovePage(Resource.AppResources.C011DeleteMapFailed); // map delete failed
                    Logger.W("Deleting Map is failed.(" + ResultDelete.ToString() + ")");
                    break;
            }


        }

        /// <summary>
        /// [entry point] click CmdDeleteAll.
        /// Delete All
        /// </summary>
        private async void DeleteRegionAllAsync()
        {
            Logger.D("Start Delete Map All:" + TargetContinentCode);
            // 1. ユーザーにダウンロード地域を削除するか確認する (Delete / Cancel)
            int DownloadedCount = ManageRegionItemList.Count;
            var confirmResult = await Application.Current.MainPage.DisplayAlert("", string.Format(Resource.AppResources.C011ConfirmDeleteMapCount, DownloadedCount), Resource.AppResources.Delete, Resource.AppResources.Cancel);
            if (confirmResult == false)
            {
                return;
            }

            // 2. サイコン通信できるか (Ok / Cancel)
            ERROR_CODE deleteAllResult = ERROR_CODE.UNKNOWN_ERROR;
            await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
            {
                // ログ中か
                var ret = await CycleComputer.ReadDeviceStatusAsync();
                if (ret?.IsLogging == true)
                {
                    deleteAllResult = ERROR_CODE.LOGGING;
                }
                else
                {
                    // A single BLE request by device ID and continent code removes all areas on
                    // the device.
                    deleteAllResult = await CycleComputerAccessor.GetBLEAccessor().DeleteAllAreaAsync(CycleComputer.BleID, TargetContinentCode);
                }
            });

            switch (deleteAllResult)
            {
                case ERROR_CODE.NO_ERROR:
                    // After the device deletion succeeds, each listed map code is matched against
                    // every database record, and matches are removed with DeleteToTable so the
                    // local database agrees with the device.
                    var downloadedMaps = CycleComputer.CreateDownloadedMaps();
                    IReadOnlyList<DownloadedMap> ListDownloadedMapInfo = downloadedMaps.GetDownloadedMapFromDb();
                    foreach (var item in ManageRegionItemList)
                    {
                        foreach (var pDownloadMapInfo in ListDownloadedMapInfo)
                        {
                            string areaCodeCandidate = pDownloadMapInfo.Value.ContinentName + "/" + pDownloadMapInfo.Value.AreaName;
                            if (item.MapCode == areaCodeCandidate == true)
                            {
                                pDownloadMapInfo.DeleteToTable();
                            }
                        }
                    }

                    // Cleared only after the database pass, because that pass iterates this list.
                    ManageRegionItemList.Clear();
                    DicManageRegionItemIndex.Clear();
                    UpdateStorageInfo();
                    await ShowPopupAndReturnC001(Resource.AppResources.C011MapDeleted + "\n" + Resource.AppResources.RestartCA600AfterCompleted); // map delete is success
                    break;
                case ERROR_CODE.LOGGING:
                    await ShowPopupAndReturnC001(Resource.AppResources.CannotChangeInLogging); 
                    break;
                default:
                    //削除に失敗した場合は、次の操作を促すためにページ遷移してリトライしてもらう
                    PopupUtility.PushAndRemovePage(Resource.AppResources.C011DeleteMapFailed); // map delete failed
                    Logger.W("DeleteAllArea Map is failed.(" + TargetContinentCode + ":" + deleteAllResult.ToString() + ")");
                    break;
            }

        }

        /// <summary>
        /// Waits for the user to press OK before closing this modal page.
        /// </summary>
        private async Task ShowPopupAndReturnC001(string popupMessage)
        {
            await Application.Current.MainPage.DisplayAlert("", popupMessage, Resource.AppResources.OK);
            await NavigationU.SafePopModalAsync(Navigation, typeof(C011));
        }

        /// <summary>
        /// One installed region row; only IsUpdateArrival raises change notifications, so the other
        /// properties are set before the item is added to the list.
        /// </summary>
        public class ManageRegionListItem : BindableObject
        {
            public string ContinentCode { get; set; }
            public string RegionCode { get; set; }
            /// <summary>
            /// Joins the two codes with "/": "EU" and "FR" give "EU/FR"; an empty region gives
            /// "EU"; a null continent with region "FR" gives "FR".
            /// </summary>
            public string MapCode
            {
                get
                {
                    string result = ContinentCode ?? "";
                    if (!string.IsNullOrEmpty(RegionCode))
                    {
                        result = !string.IsNullOrEmpty(result) ? result + "/" + RegionCode : RegionCode;
                    }
                    return result;
                }
            }

            public string CurrentInfo
            {
                // Installed version and size, for example "Ver.1.2/" followed by the formatted
                // size.
                get => "Ver." + DownloadVersion + "/" + DataSizeFormatter.Format(DownloadedFileSize);
            }

            public string RegionName
            {
                get; set;
            }

            public long DownloadedFileSize
            {
                get; set;
            }

            public string DownloadVersion
            {
                get; set;
            }

            public long OriginalFileSize
            {
                get; set;
            }

            public string OriginalVersion
            {
                get; set;
            }

            private bool isUpdateArrival = false;
            /// <summary>
            /// Also notifies the image and text properties derived from this flag, so bound views
            /// refresh them together.
            /// </summary>
            public bool IsUpdateArrival {
                get => isUpdateArrival;
                set {
                    if (isUpdateArrival != value)
                    {
                        isUpdateArrival = value;
                        OnPropertyChanged("IsUpdateArrival");
                        OnPropertyChanged("UpdateArrivalImageSource");
                        OnPropertyChanged("UpdateInfo");
                    }
                }
            }
            /// <summary>
            /// Empty when there is no update, so no icon is shown.
            /// </summary>
            public string UpdateArrivalImageSource { get
                {
                    if (!IsUpdateArrival)
                    {
                        return "";
                    }
                    return "p0512_icon.png";
                }
            }

            /// <summary>
            /// Shows the "latest" resource text when there is no update; otherwise shows the server
            /// version and size.
            /// </summary>
            public string UpdateInfo
            {
                get
                {
                    if (!IsUpdateArrival)
                    {
                        return Resource.AppResources.S004Latest;
                    }
                    return "Ver." + OriginalVersion + "/" + DataSizeFormatter.Format(OriginalFileSize);
                }
            }
        }

        /// <summary>
        /// Initialized with an empty handler, so the event is never null.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (_, __) => { };

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

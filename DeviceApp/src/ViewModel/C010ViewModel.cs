/*
 * Backs the map management page. It lists the continents that have maps downloaded on the cycle
 * computer and shows the device's storage. InitializeLocalDataAsync runs the load under an
 * activity popup. Outside server maintenance it fetches the server map catalog and marks
 * continents that have a region with a newer version; during maintenance it lists the device maps
 * without marks. It then reads the available device storage, and that setter refreshes
 * FreeSpaceText. The commands push the next page, the add-map page unless maintenance is on, or a
 * continent's detail page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;

using Rg.Plugins.Popup.Services;

using Xamarin.Forms;

using DeviceApp.View;
using DeviceApp.Common;
using DeviceApp.Resource;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Map;

using CacheDataProvider;
using CacheDataProvider.Map;

namespace DeviceApp.ViewModel
{
    public class C010ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Bound list with one row per continent. UpdateDownloadedMapListAsync or
        /// GetDownloadedMapsFromCycom fills it.
        /// </summary>
        public ObservableCollection<ManageMapListItem> ManageMapItemList { get; } = new ObservableCollection<ManageMapListItem>();
        public ICommand CommandAddMap { get; }

        public ICommand CmdNext { get; }
        public ICommand CmdOnTappedListItem { get; }

        /// <summary>
        /// Code is the continent name reported by the device and is passed to the detail page; Name
        /// is its translated text.
        /// </summary>
        public class ManageMapListItem : BindableObject
        {
            public string Code { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// An empty string gives no image, so only rows marked for update show the icon.
            /// </summary>
            public string UpdateArrivalImageSource
            {
                get
                {
                    return IsUpdateArrival ? "p0512_icon.png" : "";
                }
            }

            private bool IsUpdateArrivalPrivate = false;

            public bool IsUpdateArrival
            {
                get
                {
                    return this.IsUpdateArrivalPrivate;
                }
                set
                {
                    // Only UpdateArrivalImageSource is announced, because it is the value the row
                    // binds to.
                    if(this.IsUpdateArrivalPrivate!=value)
                    {
                        this.IsUpdateArrivalPrivate = value;
                        this.OnPropertyChanged(nameof(UpdateArrivalImageSource));
                    }
                }
            }
        }


        private DeviceApp.Model.CycleComputer.CycleComputer CycleComputer;

        private INavigation Navigation;

        /// <summary>
        /// Downloaded maps from the last load. FreeSpaceText treats null, before any load, as no
        /// maps.
        /// </summary>
        private IReadOnlyList<DownloadedMap> ListDownloaded = null;


        private long storageRemainingSize = 0;

        /// <summary>
        /// Held in bytes. FreeSpaceText is computed on read, so this setter announces it.
        /// </summary>
        private long StorageRemainingSize
        {
            get
            {
                return this.storageRemainingSize;
            }

            set
            {
                if (this.storageRemainingSize != value)
                {
                    this.storageRemainingSize = value;

                    this.OnPropertyChanged(nameof(FreeSpaceText));
                }
            }
        }

        /// <summary>
        /// Adds the file sizes of all downloaded maps to the remaining space to get the total
        /// capacity. Example: maps of 300 MB and 700 MB remaining give a total of 1000 MB, shown as
        /// 300 MB / 1000 MB in brackets after the free-space text. A negative remaining size counts
        /// as 0 in the total.
        /// </summary>
        public string FreeSpaceText
        {
            get
            {
                long sum = 0;

                if (ListDownloaded != null)
                {
                    foreach (var map in ListDownloaded)
                    {
                        sum += map.Value.FileSize;
                    }
                }

                var freeSpace = (StorageRemainingSize >= 0) ? StorageRemainingSize : 0;
                var storage = (sum + freeSpace);


                string freeSpaceText = string.Format(AppResources.C010FreeSpace, DataSizeFormatter.Format(StorageRemainingSize));

                string storageMaps = DataSizeFormatter.Format(sum) + " / " + DataSizeFormatter.Format(storage);


                return freeSpaceText + " (" + storageMaps + ")";
            }
        }



        public C010ViewModel(INavigation navigation)
        {
            CycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as DeviceApp.Model.CycleComputer.CycleComputer;

            this.Navigation = navigation;

            CmdNext = new Command(async () =>
            {
                await NavigationU.SafePushAsync(this.Navigation, new C015());
                return;
            });

            this.CommandAddMap = new Command(async () =>
            {
                // During server maintenance the add-map page is not opened; an alert is shown
                // instead.
                if(SyvoTorAccessor.IsMaintenanceNow)
                {
                    await Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.ServerMaintenanceMsg, AppResources.OK);
                    return;
                }
                await NavigationU.SafePushAsync(this.Navigation, new C012());
                return;
            });

            // The typed command passes the tapped row to the handler.
            CmdOnTappedListItem = new Command<ManageMapListItem>((item) => OnItemTappedManageMapList(item));
        }

        /// <summary>
        /// Returns null on success, or a message if the server map catalog could not be read. In
        /// both cases storage is still read, and the indicator pushed first is removed at the end.
        /// </summary>
        public async Task<string> InitializeLocalDataAsync(bool useCache)
        {
            ActiveIndicator indicatorWithReducedWidth = new ActiveIndicator();
            await PopupNavigation.Instance.PushAsync(indicatorWithReducedWidth, false);

            string errorMessace = null;

            if (SyvoTorAccessor.IsMaintenanceNow)
            {
                await GetDownloadedMapsFromCycom();
            }
            else
            {
                // A null catalog leaves the list as it was and sets the error message.
                var map = await SyvoTorViewModel.GetMapAsync(false);
                if (map != null)
                {
                    await UpdateDownloadedMapListAsync(map.Continents, false);
                }
                else
                {
                    errorMessace = AppResources.FailureMapListDownloading;
                }
            }


            var freeSpace = CycleComputer.CreateAvailableMapSize();

            var isSuccess = await freeSpace.ReadAndRegisterAsync();

            if (isSuccess)
            {
                // The device reports megabytes; 512 MB becomes 512 × 1,048,576 = 536,870,912
                // bytes.
                this.StorageRemainingSize = freeSpace.Value.AvailableSize * (1024L * 1024L); //MB→Byte
            }
            else
            {
                // A failed read shows zero remaining space.
                this.StorageRemainingSize = 0;
            }

            await PopupNavigation.Instance.RemovePageAsync(indicatorWithReducedWidth, true);

            return errorMessace;
        }

        /// <summary>
        /// Builds a lookup of server regions, reads the downloaded maps, then rebuilds the list
        /// with one row per continent and marks rows that have a newer server version.
        /// </summary>
        private async Task UpdateDownloadedMapListAsync(IList<Continent> Continents, bool useCache)
        {
            System.Collections.Generic.Dictionary<string, CacheDataProvider.Map.Region> DicRegoionIndex = new System.Collections.Generic.Dictionary<string, CacheDataProvider.Map.Region>();
            foreach (var continent in Continents)
            {
                foreach (var region in continent.Regions)
                {
                    // Keys take the form continent/region code and must be unique, because
                    // Dictionary.Add throws on a duplicate.
                    DicRegoionIndex.Add(region.ContinentCode + "/" + region.Code, region);
                }
            }

            var mapsConfig = CycleComputer.CreateDownloadedMaps();

            // useCache chooses between the stored database copy and a fresh read from the device.
            if (useCache)
            {
                ListDownloaded = mapsConfig.GetDownloadedMapFromDb();
            }
            else
            {
                ListDownloaded = await mapsConfig.GetDownloadedMapConfigs();
            }

            var DicItemIndex = new System.Collections.Generic.Dictionary<string, ManageMapListItem>();

            // Cleared before rebuilding so rows from an earlier load are not repeated.
            ManageMapItemList.Clear();

            foreach (var download in ListDownloaded)
            {
                var ContinentCode = download.Value.ContinentName;

                // The first map of a continent creates its row; later maps of that continent can
                // only set its update mark.
                if (!DicItemIndex.ContainsKey(ContinentCode))
                {
                    var item = new ManageMapListItem
                    {
                        Code = ContinentCode,
                        Name = Translator.Map(ContinentCode)
                    };
                    DicItemIndex.Add(ContinentCode, item);

                    ManageMapItemList.Add(item);
                }

                var MapIndex = ContinentCode + "/" + download.Value.AreaName;
                // Versions are compared as integers with the dots removed: device 2.1 becomes 21
                // and server 2.3 becomes 23, so 21 < 23 marks the continent. Regions missing from
                // the catalog are never marked.
                if (DicRegoionIndex.ContainsKey(MapIndex) && int.Parse(download.Value.Version.Replace(".", "")) < int.Parse(DicRegoionIndex[MapIndex].Version.Replace(".", "")))
                {
                    DicItemIndex[ContinentCode].IsUpdateArrival = true;
                }
            }
        }



        /// <summary>
        /// Reads only from the device and sets no update marks, because the server catalog is not
        /// fetched during maintenance.
        /// </summary>
        private async Task GetDownloadedMapsFromCycom()
        {
            System.Collections.Generic.Dictionary<string, ManageMapListItem> DicItemIndex = new System.Collections.Generic.Dictionary<string, ManageMapListItem>();

            ListDownloaded = await CycleComputer.CreateDownloadedMaps().GetDownloadedMapConfigs();

            foreach (var download in ListDownloaded)
            {
                var ContinentCode = download.Value.ContinentName;

                if (!DicItemIndex.ContainsKey(ContinentCode))
                {
                    var item = new ManageMapListItem
                    {
                        Code = ContinentCode,
                        Name = Translator.Map(ContinentCode),
                        IsUpdateArrival = false
                    };
                    DicItemIndex.Add(ContinentCode, item);
                    ManageMapItemList.Add(item);
                }
            }
        }

        /// <summary>
        /// Opens the C011 page for the continent code of the tapped row.
        /// </summary>
        private async void OnItemTappedManageMapList(ManageMapListItem Item)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C011(Item.Code));
        }
    }
}

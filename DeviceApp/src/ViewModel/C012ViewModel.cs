/*
 * Lists the continents in the cached map catalog, showing each one's total server size, the size
 * already downloaded according to the local database, and the device's free space; tapping a
 * continent opens its region page. InitializeLocalData fills the list and storage figure from the
 * cache and the database and makes no server or device request.
 */
using DeviceApp.Common;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Map;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using CacheDataProvider.Map;
using DeviceApp.Model.SyvoTor;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    class C012ViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; }

        /// <summary>
        /// The target device is read from application properties when the view model is
        /// constructed.
        /// </summary>
        DeviceApp.Model.CycleComputer.CycleComputer CycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as DeviceApp.Model.CycleComputer.CycleComputer;
        public ObservableCollection<ContinentInfo> SelectContinentItemList { get; set; } = new ObservableCollection<ContinentInfo>();

        public ICommand CmdClose { set; get; }
        public ICommand CmdOnTappedListItem { set; get; }

        /// <summary>
        /// Notifies FreeSpaceText on every set, even when the value is unchanged.
        /// </summary>
        public long StorageRemainingSize
        {
            get => StorageRemainingSizePrivate;
            set
            {
                StorageRemainingSizePrivate = value;
                OnPropertyChanged("FreeSpaceText");
            }
        }

        public bool DeviceNowDownloding
        {
            get;
            private set;
        }
        long StorageRemainingSizePrivate;

        /// <summary>
        /// Formats the size without checking its sign, unlike the single-continent page.
        /// </summary>
        public string FreeSpaceText { get => string.Format(Resource.AppResources.C010FreeSpace, DataSizeFormatter.Format(StorageRemainingSize)); }

        public C012ViewModel(INavigation navigation)
        {
            this.Navigation = navigation;

            CmdClose = new Command(async () =>
            {
                await NavigationU.SafePopModalAsync(Navigation, typeof(C012));
            });

            CmdOnTappedListItem = new Command<ContinentInfo>((Item) => {
                OnItemTappedMapList(Item);
            });
        }

        /// <summary>
        /// Opens the region page for the tapped continent, passing its code.
        /// </summary>
        private async void OnItemTappedMapList(ContinentInfo Item)
        {
            await NavigationU.SafePushAsync(Navigation, new C013(Item.Code), animated: true);
        }

        /// <summary>
        /// The catalog must already be cached; AvailableSize is scaled by 1024 twice, so 300
        /// becomes 314,572,800 bytes.
        /// </summary>
        public void InitializeLocalData()
        {
            Map pMap = App.GetSyvoTorAccessor().GetCacheMaps();
            this.UpdateSelectContinentList(pMap.Continents);

            AvailableMapSize pMapSize = CycleComputer.CreateAvailableMapSize();
            this.StorageRemainingSize = (pMapSize.Value.AvailableSize * 1024L * 1024L);
        }

        public class ContinentInfo
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public long TotalFileSize { get; set; }
            public long DownloadedFileSize { get; set; }

            /// <summary>
            /// Shows the remaining size with its sign: total 100 and downloaded 150 give -50,
            /// formatted as 50 with a "-" prefix.
            /// </summary>
            public string UndownloadFileSizeText
            {
                get
                {
                    long textSize = TotalFileSize - DownloadedFileSize;
                    bool isNegative = false;
                    if (textSize < 0)
                    {
                        textSize *= -1;
                        isNegative = true;
                    }
                    string result = DataSizeFormatter.Format(textSize);
                    if (isNegative == true)
                    {
                        result = "-" + result;
                    }
                    return result;
                }
            }

            public ContinentInfo()
            {
            }

            /// <summary>
            /// The total is the sum of every region's FileSize in the catalog continent.
            /// </summary>
            public ContinentInfo(Continent continent)
            {
                Code = continent.Code;
                Name = Translator.Map(continent.Code);
                foreach (var region in continent.Regions)
                {
                    TotalFileSize += region.FileSize;
                }
            }
        }

        /// <summary>
        /// Indexes installed records by continent, then by area; records with an empty area name
        /// are skipped, and only the first record for an area is kept.
        /// </summary>
        private void DoUpdateSelectContinentList(IList<Continent> continents, IReadOnlyList<DownloadedMap> downloadedMaps) {
            Dictionary<string, Dictionary<string, DownloadedMap>> downloadedIndexMap = new Dictionary<string, Dictionary<string, DownloadedMap>>();
            foreach (DownloadedMap downloadedMap in downloadedMaps)
            {
                string continentCode = downloadedMap.Value.ContinentName;
                string areaCode = downloadedMap.Value.AreaName;
                if (!string.IsNullOrEmpty(downloadedMap.Value.AreaName))
                {
                    if (!downloadedIndexMap.ContainsKey(continentCode))
                    {
                        downloadedIndexMap.Add(continentCode, new Dictionary<string, DownloadedMap>());
                    }
                    if (!downloadedIndexMap[continentCode].ContainsKey(areaCode))
                    {
                        downloadedIndexMap[continentCode].Add(areaCode, downloadedMap);
                    }

                }
            }

            // The list is rebuilt from the catalog, so continents with no installed maps still
            // appear with a downloaded size of zero.
            SelectContinentItemList.Clear();
            foreach (var continent in continents)
            {
                var info = new ContinentInfo(continent);
                if (downloadedIndexMap.ContainsKey(info.Code))
                {
                    foreach (var di in downloadedIndexMap[info.Code])
                    {
                        // Adds the size of each distinct installed area of this continent.
                        info.DownloadedFileSize += di.Value.Value.FileSize;
                    }
                }
                SelectContinentItemList.Add(info);
            }
        }

        private void UpdateSelectContinentList(IList<Continent> continents)
        {
            var downloadedMaps = CycleComputer.CreateDownloadedMaps();
            // Records come from the local database, not from the device.
            IReadOnlyList<DownloadedMap> ListDownloadedMapInfo = downloadedMaps?.GetDownloadedMapFromDb();
            DoUpdateSelectContinentList(continents, ListDownloadedMapInfo);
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

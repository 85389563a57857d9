/*
 * Lets the user reorder a bike's speed-source priority and sends the new order to the cycle
 * computer. The constructor builds a priority config from the bike, turns its current order into
 * display strings, and shows them in a sortable table view on iOS or a list view elsewhere. Both
 * controls report a reordering back through OnSort, which maps the strings to enum values, stores
 * them and syncs.
 */
using DeviceApp.Common;
using System.Collections.Generic;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.View.Controls;
using System.Linq;
using CacheDataProvider;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DeviceApp.Resource.AppResources;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C043 : ControlAppContentPage, ITableViewSortListener
    {
        private readonly BikeSpeedPriority SpeedPriorityConfig;
        private readonly Bike TargetBike;
        /// <summary>
        /// Translates display text back to priority values; every string a control reports must be
        /// a key here, or the indexer in OnSort throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, SPEED_PRIORITY> SetValueMap = new Dictionary<string, SPEED_PRIORITY>
        {
            { SpeedorSCsensor, SPEED_PRIORITY.SPEED },
            { CycloDataItemPowerMeter, SPEED_PRIORITY.POWER },
            { SmartTrainer, CacheDataProvider.SPEED_PRIORITY.SMART },
            { GPSSpeed, CacheDataProvider.SPEED_PRIORITY.GPS },
        };
        public C043(Bike bike)
        {
            InitializeComponent();
            TargetBike = bike;
            SpeedPriorityConfig = bike.CreateSpeedPriorityConfig();
            IList<string> items = SpeedPriorityConfig.Value.SpeedPriority.ToTextList();
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                CustomTableView v = new CustomTableView()
                {
                    Intent = TableIntent.Data,
                    SortListener = this,
                    Items = items,
                    BackgroundColor = Color.FromRgb(239, 239, 243)
                };
                stackLayout.Children.Add(v);
            }
            else
            {
                CustomListView v = new CustomListView()
                {
                    ListItem = items,
                    Listener = this,
                };
                stackLayout.Children.Add(v);
            }
        }

        public async void OnSort(List<string> sortItems)
        {
            // The array keeps the reported order.
            SPEED_PRIORITY[] targetpriority = sortItems.Select(item => SetValueMap[item]).ToArray();
            SpeedPriorityConfig.Value.SetSpeedPriority(targetpriority);
            // Runs after the new order is stored locally.
            await SpeedPriorityConfig.SyncToCycleComputerAsync();
        }
    }
}

/*
 * Backs a gear settings screen. It loads the current bike's gear model, front chain rings and rear
 * sprocket list from the configured cycle computer and exposes them as bindable values, and a tap
 * on each value opens a picker or a page. The Outer, Inner and sprocket-list setters write
 * straight into the shared BikeChainRing and BikeGearConfig objects, so each picker callback only
 * sets properties and then calls SyncToCycleComputerAsync on the config it changed. Every tap
 * action except the model tap first goes through InsertModelCheck, which requires ModelName to
 * appear in the GearsDefinitionData model list. Refresh re-reads both configs and recomputes the
 * default flags.
 */
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    public class C044ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Holds the model definitions behind every picker list, default chain ring and default
        /// sprocket set; it is created once in the constructor.
        /// </summary>
        private readonly GearsDefinitionData gearsData;

        /// <summary>
        /// Both configs come from the current bike of the configuration target. The property
        /// setters change their Value, and SyncToCycleComputerAsync sends those changes to the
        /// device.
        /// </summary>
        private readonly BikeGearConfig bikeGearConfig;
        private readonly BikeChainRing bikeChainRing;

        private readonly INavigation navigation;

        #region Property
        private int model = 0;
        public int Model
        {
            get => model;
            set
            {
                if (model != value)
                {
                    model = value;
                    OnPropertyChanged(nameof(Model));
                }
            }
        }

        private bool isFrontSingle = false;
        public bool IsFrontSingle
        {
            get => isFrontSingle;
            set
            {
                if (isFrontSingle != value)
                {
                    isFrontSingle = value;

                    OnPropertyChanged(nameof(IsFrontSingle));
                    // Bound views of the outer and inner rings, and the "OuterBorder" binding, may
                    // depend on the single or double layout, so they are notified as well.
                    OnPropertyChanged(nameof(Outer));
                    OnPropertyChanged("OuterBorder");
                    OnPropertyChanged(nameof(Inner));
                }
            }
        }

        private int outer = 0;
        public int Outer
        {
            get => outer;
            set
            {
                if (outer != value)
                {
                    outer = value;

                    OnPropertyChanged(nameof(Outer));
                    OnPropertyChanged(nameof(ChainRingGearsDetail));

                    // Copies the value into the chain ring config, so the next sync sends it
                    // without a separate assignment.
                    if (bikeChainRing != null)
                        bikeChainRing.Value.ChainOuter = value;
                }
            }
        }

        private int inner = 0;
        public int Inner
        {
            get => inner;
            set
            {
                if (inner != value)
                {
                    inner = value;

                    OnPropertyChanged(nameof(Inner));
                    OnPropertyChanged(nameof(ChainRingGearsDetail));

                    if (bikeChainRing != null)
                        bikeChainRing.Value.ChainInner = value;
                }
            }
        }

        private IEnumerable<int> sprocketGearsDetailList = Enumerable.Empty<int>();
        /// <summary>
        /// Top is the last entry of the sprocket list and Low is the first, and both are 0 when the
        /// list is empty. For example, {11, 13, 15} gives Top 15 and Low 11.
        /// </summary>
        public int Top => SprocketGearsDetailList?.LastOrDefault() ?? 0;
        public int Low => SprocketGearsDetailList?.FirstOrDefault() ?? 0;

        private IEnumerable<int> SprocketGearsDetailList
        {
            get => sprocketGearsDetailList;
            set
            {
                // A null list is ignored, and the previous list stays in place.
                if (value == null)
                    return;

                sprocketGearsDetailList = value;

                // Without a gear config the list is stored, but it is not pushed into the config
                // and no change notifications are raised.
                if (bikeGearConfig == null)
                    return;

                // The list is materialized before it is handed over, so the config gets concrete
                // values rather than a lazy sequence.
                bikeGearConfig.Value.SetSprocketGear(value.ToList());
                OnPropertyChanged(nameof(Top));
                OnPropertyChanged(nameof(Low));
                OnPropertyChanged(nameof(SprocketGearsDetail));
            }
        }


        private bool isDefaultChainRings = false;
        public bool IsDefaultChainRings
        {
            get => isDefaultChainRings;
            set
            {
                if (isDefaultChainRings != value)
                {
                    isDefaultChainRings = value;
                    OnPropertyChanged(nameof(IsDefaultChainRings));
                }
            }
        }

        private bool isDefaultSprockets = false;
        public bool IsDefaultSprockets
        {
            get => isDefaultSprockets;
            set
            {
                if (isDefaultSprockets != value)
                {
                    isDefaultSprockets = value;
                    OnPropertyChanged(nameof(IsDefaultSprockets));
                }
            }
        }

        /// <summary>
        /// A single front ring shows only Inner. Otherwise Outer 50 and Inner 34 give "50 - 34".
        /// </summary>
        public string ChainRingGearsDetail
        {
            get
                => IsFrontSingle
                    ? $"{Inner}"
                    : $"{Outer} - {Inner}";
        }

        public string SprocketGearsDetail
        {
            // Lists the sprockets from Top down to Low: {11, 13, 15} becomes "15-13-11".
            get =>
             string.Join("-", SprocketGearsDetailList.Reverse());
        }

        /// <summary>
        /// Model 11 gives "11-speed" or "11-speed(single)". This exact text is matched against
        /// modelPickerList to decide whether the model is known.
        /// </summary>
        public string ModelName
            => IsFrontSingle
                ? $"{Model}-speed(single)"
                : $"{Model}-speed";

        public ICommand ModelTappedCommand { get; }
        public ICommand OuterTappedCommand { get; }
        public ICommand InnerTappedCommand { get; }
        public ICommand TopTappedCommand { get; }
        public ICommand LowTappedCommand { get; }
        public ICommand ChainRingGearsDetailTappedCommand { get; }
        public ICommand SprocketGearsDetailTappedCommand { get; }

        #endregion Property

        private readonly IList<string> modelPickerList;

        public C044ViewModel(INavigation navigation)
        {
            this.navigation = navigation;

            ModelTappedCommand = new Command(async () => await ModelTappedCommandActionAsync());
            OuterTappedCommand = new Command(OuterTappedCommandAction);
            InnerTappedCommand = new Command(InnerTappedCommandAction);
            TopTappedCommand = new Command(TopTappedCommandAction);
            LowTappedCommand = new Command(LowTappedCommandAction);
            ChainRingGearsDetailTappedCommand = new Command(ChainRingGearsDetailTappedCommandAction);
            SprocketGearsDetailTappedCommand = new Command(SprocketGearsDetailTappedCommandAction);

            // The target cycle computer is read from the application properties, and both configs
            // are created from its current bike.
            var target = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            bikeGearConfig = target.CreateCurrentBike().CreateGearConfig();
            bikeChainRing = target.CreateCurrentBike().CreateChainRingConfig();

            gearsData = new GearsDefinitionData();
            modelPickerList = gearsData.Models.ToList();

            // Refresh runs last because it reads both configs and the model list assigned above.
            Refresh();
        }

        public void Refresh()
        {
            Model = bikeGearConfig.Value.GearModel;
            // A front outer ring of 0 means a single front ring. The flag is set before ModelName
            // is re-raised because the name depends on it.
            IsFrontSingle = bikeChainRing.Value.ChainOuter == 0;
            OnPropertyChanged(nameof(ModelName));

            // These setters compare against the backing fields, which start at 0, so they raise
            // notifications whenever the config holds non-zero values.
            Outer = bikeChainRing.Value.ChainOuter;
            Inner = bikeChainRing.Value.ChainInner;
            SprocketGearsDetailList = bikeGearConfig.Value.SprocketGearList;

            // The default flags are computed only for a model that GearsDefinitionData knows; for
            // any other model both flags are false.
            if (modelPickerList.Contains(ModelName))
            {
                var gear = gearsData.GetGear(Model, IsFrontSingle);
                IsDefaultChainRings = gear.IsDefaultChainRings(Outer, Inner);
                IsDefaultSprockets = gear.IsDefaultSprockets(sprocketGearsDetailList);
            }
            else
            {
                IsDefaultChainRings = false;
                IsDefaultSprockets = false;
            }
        }

        private async Task ModelTappedCommandActionAsync()
        {
            // Preselects the picker entry for the current model and single flag.
            var modelIndex = gearsData.GetModelIndex(Model, IsFrontSingle);

            await ShowPickerPopupAsync(
                AppResources.SprocketsModel,
                modelPickerList,
                modelIndex,
                 async (sender, arg) =>
                {
                    // Nothing happens when the picker is dismissed without an update or when the
                    // same model is chosen again.
                    if (!arg.Update || modelIndex == arg.SelectedIndex)
                        return;

                    var name = modelPickerList[arg.SelectedIndex];
                    var gear = gearsData.GetGear(name);

                    Model = gear.ModelNumber;

                    // The single flag is taken from the picker text, so a name containing "single"
                    // switches the view to a single front ring.
                    IsFrontSingle = name.Contains("single");
                    OnPropertyChanged(nameof(ModelName));

                    // A new model resets both the chain rings and the sprockets to that model's
                    // defaults. The setters write them into the configs before the syncs below
                    // run.
                    var defaultChain = gear.GetDefaultChainRing();
                    IsDefaultChainRings = true;
                    Outer = defaultChain.Outer;
                    Inner = defaultChain.Inner;

                    IsDefaultSprockets = true;
                    SprocketGearsDetailList = gear.GetDefaultSprocketDetails();

                    // Both configs changed, so both are synced, chain ring first.
                    await bikeChainRing.SyncToCycleComputerAsync();
                    await bikeGearConfig.SyncToCycleComputerAsync();
                });
        }

        private void OuterTappedCommandAction()
        {
            InsertModelCheck(async () =>
            {
                var gear = gearsData.GetGear(Model, IsFrontSingle);

                var pickerList = gear.GetOuterForPicker().ToList();

                // FindIndex returns -1 when the current value is not offered, and Math.Max turns
                // that into 0, which preselects the first entry.
                var index = Math.Max(pickerList.FindIndex(x => x == Outer), 0);

                await ShowPickerPopupAsync(
                    AppResources.Outer,
                    ConvertDisplayData(pickerList),
                    index,
                    async (sender, arg) =>
                    {
                        if (!arg.Update)
                            return;

                        IsDefaultChainRings = true;
                        Outer = pickerList[arg.SelectedIndex];
                        // The inner choices depend on the outer ring, so Inner is reset to the
                        // first option valid for the new outer ring.
                        Inner = gear.GetInnerForPicker(Outer).First();

                        await bikeChainRing.SyncToCycleComputerAsync();
                    });
            });
        }

        private void InnerTappedCommandAction()
        {
            InsertModelCheck(async () =>
            {
                var gear = gearsData.GetGear(Model, IsFrontSingle);

                // The inner options are filtered by the current Outer value.
                var pickerList = gear.GetInnerForPicker(Outer).ToList();

                var index = Math.Max(pickerList.FindIndex(x => x == Inner), 0);

                await ShowPickerPopupAsync(
                    IsFrontSingle
                        ? AppResources.GearFrontSingle
                        : AppResources.Inner,
                    ConvertDisplayData(pickerList),
                    index,
                    async (sender, arg) =>
                    {
                        if (!arg.Update)
                            return;

                        // This sets the chainring flag, since only the inner chainring
                        // changes here.
                        IsDefaultChainRings = true;
                        Inner = pickerList[arg.SelectedIndex];

                        await bikeChainRing.SyncToCycleComputerAsync();
                    });
            });
        }

        private void TopTappedCommandAction()
        {
            InsertModelCheck(async () =>
            {
                var gear = gearsData.GetGear(Model, IsFrontSingle);

                var pickerList = gear.GetTopForPicker().ToList();

                var index = Math.Max(pickerList.FindIndex(x => x == Top), 0);

                await ShowPickerPopupAsync(
                    AppResources.Top,
                    ConvertDisplayData(pickerList),
                    index,
                    async (sender, arg) =>
                    {
                        if (!arg.Update)
                            return;

                        IsDefaultSprockets = true;

                        var top = pickerList[arg.SelectedIndex];
                        // The low choices depend on the top sprocket, so the first valid low is
                        // paired with the new top to build the full sprocket list.
                        var low = gear.GetLowForPicker(top).First();

                        SprocketGearsDetailList = gear.GetSprocketDetails(top, low);

                        await bikeGearConfig.SyncToCycleComputerAsync();
                    });
            });
        }

        private void LowTappedCommandAction()
        {
            InsertModelCheck(async () =>
            {
                var gear = gearsData.GetGear(Model, IsFrontSingle);

                // The low options depend on the current Top, which this picker does not change.
                var pickerList = gear.GetLowForPicker(Top).ToList();

                var index = Math.Max(pickerList.FindIndex(x => x == Low), 0);

                await ShowPickerPopupAsync(
                    AppResources.Low,
                    ConvertDisplayData(pickerList),
                    index,
                    async (sender, arg) =>
                    {
                        if (!arg.Update)
                            return;

                        IsDefaultSprockets = true;

                        var low = pickerList[arg.SelectedIndex];
                        // The sprocket list is rebuilt from the existing Top and the chosen low,
                        // and the setter writes it into the gear config before the sync.
                        SprocketGearsDetailList = gear.GetSprocketDetails(Top, low);

                        await bikeGearConfig.SyncToCycleComputerAsync();
                    });
            });
        }

        private void ChainRingGearsDetailTappedCommandAction()
        {
            InsertModelCheck(async () =>
            {
                // The pushed page receives the same config instance, so edits made there change
                // the object this view model reads in Refresh.
                await navigation.SafePushAsync(new C045ChainRing(bikeChainRing));
            });
        }

        private void SprocketGearsDetailTappedCommandAction()
        {
            InsertModelCheck(async () =>
            {
                await navigation.SafePushAsync(new C045Sprocket(bikeGearConfig));
            });
        }

        /// <summary>
        /// {28, 30} becomes "28 T" and "30 T". The order is kept, so a selected index maps straight
        /// back into the integer list.
        /// </summary>
        private static IList<string> ConvertDisplayData(ICollection<int> list)
            => list.Select(x => $"{x} T").ToList();

        /// <summary>
        /// Runs the callback only when ModelName is in the known model list; otherwise it shows the
        /// update-required popup. The callback is started without being awaited.
        /// </summary>
        private void InsertModelCheck(Func<Task> callBack)
        {
            if (!modelPickerList.Contains(ModelName))
            {
                PopupUtility.PushAndPop(AppResources.AppUpdateRequired);
                return;
            }

            callBack.Invoke();
        }
    }
}

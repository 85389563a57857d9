/*
 * Shows the rear sprocket tooth counts of one bike gear configuration as up to twelve bindable
 * integer slots, and lets the user edit each slot through a number picker. The constructor copies
 * the configured sprocket list into GearList. It uses the list's length to decide whether the
 * eleventh and twelfth slots are shown, builds the picker lists and copies the values into the
 * bindable properties. Each command opens the picker for one position. A confirmed choice is
 * written into GearList, the whole list is pushed into the configuration and synced to the cycle
 * computer, and the bindable properties are then refilled from GearList.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using CacheDataProvider;
using Xamarin.Forms;
using static DeviceApp.View.NumberPickerListMaker;
using DeviceApp.ViewModel.Types;

namespace DeviceApp.ViewModel
{
	public class C045SprocketViewModel : NotifyPropertyChangedBase
	{
		/// <summary>
		/// Only slots eleven and twelve have visibility flags, so the view can hide them for
		/// shorter cassettes; slots one to ten are always filled by SetValue.
		/// </summary>
		public static readonly BindableProperty FirstValueProperty = BindableProperty.Create("FirstValue", typeof(int), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);
		public static readonly BindableProperty SecondValueProperty = BindableProperty.Create("SecondValue", typeof(int), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);
		public static readonly BindableProperty ThreeValueProperty = BindableProperty.Create("ThreeValue", typeof(int), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);
		public static readonly BindableProperty FourValueProperty = BindableProperty.Create("FourValue", typeof(int), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);
		public static readonly BindableProperty FiveValueProperty = BindableProperty.Create("FiveValue", typeof(int), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);
		public static readonly BindableProperty SixValueProperty = BindableProperty.Create("SixValue", typeof(int), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);
		public static readonly BindableProperty SevenValueProperty = BindableProperty.Create("SevenValue", typeof(int), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);
		public static readonly BindableProperty EightValueProperty = BindableProperty.Create("EightValue", typeof(int), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);
		public static readonly BindableProperty NineValueProperty = BindableProperty.Create("NineValue", typeof(int), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);
		public static readonly BindableProperty TenValueProperty = BindableProperty.Create("TenValue", typeof(int), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);
		public static readonly BindableProperty ElevenValueProperty = BindableProperty.Create("ElevenValue", typeof(int), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);
		public static readonly BindableProperty IsVisibleElevenValueProperty = BindableProperty.Create("IsVisibleElevenValue", typeof(bool), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);
		public static readonly BindableProperty TwelveValueProperty = BindableProperty.Create("TwelveValue", typeof(int), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);
		public static readonly BindableProperty IsVisibleTwelveValueProperty = BindableProperty.Create("IsVisibleTwelveValue", typeof(bool), typeof(C045ChainRingViewModel), null, BindingMode.TwoWay);

		public int FirstValue { get { return (int)GetValue(FirstValueProperty); } set { SetValue(FirstValueProperty, value); } }
		public int SecondValue { get { return (int)GetValue(SecondValueProperty); } set { SetValue(SecondValueProperty, value); } }
		public int ThreeValue { get { return (int)GetValue(ThreeValueProperty); } set { SetValue(ThreeValueProperty, value); } }
		public int FourValue { get { return (int)GetValue(FourValueProperty); } set { SetValue(FourValueProperty, value); } }
		public int FiveValue { get { return (int)GetValue(FiveValueProperty); } set { SetValue(FiveValueProperty, value); } }
		public int SixValue { get { return (int)GetValue(SixValueProperty); } set { SetValue(SixValueProperty, value); } }
		public int SevenValue { get { return (int)GetValue(SevenValueProperty); } set { SetValue(SevenValueProperty, value); } }
		public int EightValue { get { return (int)GetValue(EightValueProperty); } set { SetValue(EightValueProperty, value); } }
		public int NineValue { get { return (int)GetValue(NineValueProperty); } set { SetValue(NineValueProperty, value); } }
		public int TenValue { get { return (int)GetValue(TenValueProperty); } set { SetValue(TenValueProperty, value); } }
		public int ElevenValue { get { return (int)GetValue(ElevenValueProperty); } set { SetValue(ElevenValueProperty, value); } }
		public bool IsVisibleElevenValue { get { return (bool)GetValue(IsVisibleElevenValueProperty); } set { SetValue(IsVisibleElevenValueProperty, value); } }
		public int TwelveValue { get { return (int)GetValue(TwelveValueProperty); } set { SetValue(TwelveValueProperty, value); } }
		public bool IsVisibleTwelveValue { get { return (bool)GetValue(IsVisibleTwelveValueProperty); } set { SetValue(IsVisibleTwelveValueProperty, value); } }
		/// <summary>
		/// Source of the initial list and target of every confirmed edit; its Value receives the
		/// full list through SetSprocketGear before each sync.
		/// </summary>
		private readonly Model.CycleComputer.Config.Bikes.BikeGearConfig bikeGearConfig;
		/// <summary>
		/// Working copy of the tooth counts, indexed from 0 for the first sprocket; it is the list
		/// the picker edits and the one SetValue reads from.
		/// </summary>
		private readonly List<int> GearList;
		public ICommand FirstCommand { get; }
		public ICommand SecondCommand { get; }
		public ICommand ThreeCommand { get; }
		public ICommand FourCommand { get; }
		public ICommand FiveCommand { get; }
		public ICommand SixCommand { get; }
		public ICommand SevenCommand { get; }
		public ICommand EightCommand { get; }
		public ICommand NineCommand { get; }
		public ICommand TenCommand { get; }
		public ICommand ElevenCommand { get; }
		public ICommand TwelveCommand { get; }
		/// <summary>
		/// The two picker lists are matched by position: the with-unit list is what the picker
		/// shows, and the same index in the without-unit list gives the plain number that is parsed
		/// back into an int.
		/// </summary>
		private readonly IList<string> sprocketGearPickerListWithUnit;
		private readonly IList<string> sprocketGearPickerListWithoutUnit;
		public C045SprocketViewModel(Model.CycleComputer.Config.Bikes.BikeGearConfig c)
		{
			bikeGearConfig = c;

			var config = bikeGearConfig.Value.SprocketGearList;
			// Constructing a new List copies the elements, so edits stay out of the
			// configuration's list until SetSprocketGear is called.
			GearList = new List<int>(config);
			// Example: a list with 11 entries shows slot eleven but not slot twelve; with 10
			// entries neither is shown.
			IsVisibleElevenValue = GearList.Count > 10;
			IsVisibleTwelveValue = GearList.Count > 11;



			(var listWithout, var listWith) = MakeRange(1, 100, "T", "F0", "");

			sprocketGearPickerListWithoutUnit = listWithout;
			sprocketGearPickerListWithUnit = listWith;
			// SetValue reads GearList[0] to GearList[9] unconditionally, so the configured list
			// must hold at least ten entries or the List indexer throws
			// ArgumentOutOfRangeException.
			SetValue();
			// Each command passes the zero-based list position and the ordinal title for the
			// picker, so FirstCommand edits GearList[0] and TenCommand edits GearList[9].
			FirstCommand = new Command(async () => await GearSetting(0, "1st"));
			SecondCommand = new Command(async () => await GearSetting(1, "2nd"));
			ThreeCommand = new Command(async () => await GearSetting(2, "3rd"));
			FourCommand = new Command(async () => await GearSetting(3, "4th"));
			FiveCommand = new Command(async () => await GearSetting(4, "5th"));
			SixCommand = new Command(async () => await GearSetting(5, "6th"));
			SevenCommand = new Command(async () => await GearSetting(6, "7th"));
			EightCommand = new Command(async () => await GearSetting(7, "8th"));
			NineCommand = new Command(async () => await GearSetting(8, "9th"));
			TenCommand = new Command(async () => await GearSetting(9, "10th"));
			// When the list is too short, ElevenCommand and TwelveCommand stay null, matching the
			// hidden slots.
			if (IsVisibleElevenValue)
				ElevenCommand = new Command(async () => await GearSetting(10, "11th"));
			if (IsVisibleTwelveValue)
				TwelveCommand = new Command(async () => await GearSetting(11, "12th"));



		}

		/// <summary>
		/// Copies GearList into the bindable properties in position order; the eleventh and twelfth
		/// are written only when visible, so a ten- or eleven-entry list is never indexed past its
		/// end.
		/// </summary>
		private void SetValue()
		{

			FirstValue = GearList[0];
			SecondValue = GearList[1];
			ThreeValue = GearList[2];
			FourValue = GearList[3];
			FiveValue = GearList[4];
			SixValue = GearList[5];
			SevenValue = GearList[6];
			EightValue = GearList[7];
			NineValue = GearList[8];
			TenValue = GearList[9];
			if (IsVisibleElevenValue)
				ElevenValue = GearList[10];
			if (IsVisibleTwelveValue)
				TwelveValue = GearList[11];

		}


		/// <summary>
		/// Opens the picker for one sprocket position with the current tooth count preselected, and
		/// on confirmation writes the choice back and syncs the configuration.
		/// </summary>
		private async Task GearSetting(int index, string title)
		{
			// The initial index comes from matching the current value's string against the
			// without-unit list, e.g. a tooth count of 13 selects the entry "13"; IndexOf yields
			// -1 when no entry matches.
			await ShowPickerPopupAsync(title, sprocketGearPickerListWithUnit, sprocketGearPickerListWithoutUnit.IndexOf(GearList[index].ToString()), async (sender, arg) =>
			{
				// Nothing is written or synced unless arg.Update is true.
				if (arg.Update)
				{

					// The selected index refers to the with-unit list shown to the user but is
					// applied to the without-unit list, which relies on both lists from MakeRange
					// sharing the same order.
					int value = int.Parse(sprocketGearPickerListWithoutUnit[arg.SelectedIndex]);
					GearList[index] = value;

					// The whole list is handed over even though only one position changed, and the
					// sync is awaited before SetValue, so the bound slots are refilled after the
					// sync call completes.
					bikeGearConfig.Value.SetSprocketGear(GearList);
					await bikeGearConfig.SyncToCycleComputerAsync();
					SetValue();

				}
			});
		}




	}
}

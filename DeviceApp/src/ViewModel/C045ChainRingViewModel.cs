/*
 * Backs a screen with two chain ring tooth counts: the first value mirrors ChainInner and the
 * second mirrors ChainOuter of the BikeChainRing passed in. Each command opens a picker over tooth
 * counts from MakeRange, writes the chosen count into that config, syncs it to the cycle computer,
 * and only then updates the bound property. The second value starts hidden when the outer count is
 * 0.
 */
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.View;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    public class C045ChainRingViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// These bindable properties default to two-way binding, so a bound control can write the
        /// value back as well as show it.
        /// </summary>
        public static readonly BindableProperty FirstValueProperty =
          BindableProperty.Create(
              propertyName: "FirstValue",
              returnType: typeof(int),
              declaringType: typeof(C045ChainRingViewModel),
              defaultValue: default,
              defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty SecondValueProperty =
          BindableProperty.Create(
              propertyName: "SecondValue",
              returnType: typeof(int),
              declaringType: typeof(C045ChainRingViewModel),
              defaultValue: default,
              defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty IsVisibleSecondValueProperty =
          BindableProperty.Create(
              propertyName: "IsVisibleSecondValue",
              returnType: typeof(bool),
              declaringType: typeof(C045ChainRingViewModel),
              defaultValue: default,
              defaultBindingMode: BindingMode.TwoWay);

        public int FirstValue
        {
            set => SetValue(FirstValueProperty, value);
            get => (int)GetValue(FirstValueProperty);
        }

        public int SecondValue
        {
            set => SetValue(SecondValueProperty, value);
            get => (int)GetValue(SecondValueProperty);
        }

        public bool IsVisibleSecondValue
        {
            set => SetValue(IsVisibleSecondValueProperty, value);
            get => (bool)GetValue(IsVisibleSecondValueProperty);
        }


        public ICommand FirstCommand { get; }
        public ICommand SecondCommand { get; }

        private readonly BikeChainRing bikeChainRing;

        private readonly IList<string> chainRingPickerListWithUnit;
        private readonly IList<string> chainRingPickerListWithoutUnit;

        /// <summary>
        /// The config is a shared instance, and changes made here are visible to whoever passed it
        /// in.
        /// </summary>
        public C045ChainRingViewModel(BikeChainRing c)
        {
            bikeChainRing = c;

            FirstValue = bikeChainRing.Value.ChainInner;
            SecondValue = bikeChainRing.Value.ChainOuter;

            (chainRingPickerListWithoutUnit, chainRingPickerListWithUnit) = NumberPickerListMaker.MakeRange(1, 100, "T");

            FirstCommand = new Command(async () => await FirstSetting());
            SecondCommand = new Command(async () => await SecondSetting());

            // An outer count of 0 marks a single front ring, so the second value is hidden.
            IsVisibleSecondValue = (SecondValue == 0) ? false : true;
        }

        private async Task FirstSetting()
        {
            // Preselects by searching for the current inner count as text in the list without
            // units. That list lines up index by index with the displayed list, and a count
            // outside the generated range gives -1.
            await ShowPickerPopupAsync(
                "1st",
                chainRingPickerListWithUnit,
                chainRingPickerListWithoutUnit.IndexOf(bikeChainRing.Value.ChainInner.ToString()),
                async (sender, arg) =>
                {
                    if (!arg.Update)
                        return;

                    // Reads the number from the list without units at the same index, so parsing
                    // never sees the unit suffix.
                    var first = Int32.Parse(chainRingPickerListWithoutUnit[arg.SelectedIndex]);

                    bikeChainRing.Value.ChainInner = first;
                    // The count is written and synced before FirstValue changes, so the bound
                    // display follows the stored config.
                    await bikeChainRing.SyncToCycleComputerAsync();

                    FirstValue = first;
                });
        }

        private async Task SecondSetting()
        {
            await ShowPickerPopupAsync(
                "2nd",
                chainRingPickerListWithUnit,
                chainRingPickerListWithoutUnit.IndexOf(bikeChainRing.Value.ChainOuter.ToString()),
                async (sender, arg) =>
                {
                    if (!arg.Update)
                        return;

                    // Mirrors FirstSetting for the outer ring: parse at the same index, write
                    // ChainOuter, sync, then update the bound value.
                    var second = Int32.Parse(chainRingPickerListWithoutUnit[arg.SelectedIndex]);

                    bikeChainRing.Value.ChainOuter = second;
                    await bikeChainRing.SyncToCycleComputerAsync();

                    SecondValue = second;
                });
        }
    }
}

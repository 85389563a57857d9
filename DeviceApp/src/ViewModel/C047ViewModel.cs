/*
 * Lets the user adjust the current bike's display brightness and choose its backlight timer,
 * syncing each change to the cycle computer. Brightness is bound as a double but stored as a
 * rounded int. The isShowed flag keeps its setter inert until Refresh has run after OnAttachView.
 * The backlight timer is chosen from a picker built from the BACK_LIGHT_TIMER enum. The result is
 * written to the display configuration, synced, and turned back into a display text and unit by
 * SetBackLightTimerAndUnit.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Resource;
using System;
using Xamarin.Forms;
using DeviceApp.ViewModel.Types;
using BACK_LIGHT_TIMER = CacheDataProvider.BACK_LIGHT_TIMER;

namespace DeviceApp.ViewModel
{
	public class C047ViewModel : NotifyPropertyChangedBase
	{
		private readonly BikeDisplayConfig bikeDisplay;
		private bool isActive;
		private bool isShowed;

		private int brightness;
		/// <summary>
		/// Assignments are ignored while isShowed is false. Otherwise the value is rounded away
		/// from zero, e.g. 4.5 becomes 5 and 4.4 becomes 4. A sync starts only when the rounded
		/// number differs from the previous one, but the notification is raised either way, so a
		/// bound slider reads back the whole number.
		/// </summary>
		public double Brightness
		{
			get { return brightness; }
			set
			{
				if (brightness != value)
				{
					if (isShowed)
					{
						prevBrightness = brightness;
						var v = (int)Math.Round(value, MidpointRounding.AwayFromZero);
						brightness = v;

						if (prevBrightness != brightness)
						{
							SyncToBrightness();
						}
						OnPropertyChanged();
					}
				}
			}
		}
		private int prevBrightness;

		private string backLightTimer;
		public string BackLightTimer
		{
			get { return backLightTimer; }
			set
			{
				if (backLightTimer != value)
				{
					backLightTimer = value;
					OnPropertyChanged();
				}
			}
		}
		private string backLightTimerUnit;
		public string BackLightTimerUnit
		{
			get { return backLightTimerUnit; }
			set
			{
				if (backLightTimerUnit != value)
				{
					backLightTimerUnit = value;
					OnPropertyChanged();
				}
			}
		}
		public ICommand BackLightTimerCommand { get; }
		/// <summary>
		/// Display strings in picker order, used only to find the preselected index from the
		/// current BackLightTimer text, e.g. "30" gives index 2; the picker itself shows
		/// backLightTimerPickerList.
		/// </summary>
		private readonly IList<string> backLightTimerPickerListWithoutUnit = new List<string>() { AppResources.ON, "15", "30", "1" };
		private readonly IList<string> backLightTimerPickerList;

		public C047ViewModel()
		{
			var cc = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
			bikeDisplay = cc.CreateCurrentBike().CreateDisplayConfig();

			backLightTimerPickerList = EnumUtility.AsEnumerable<BACK_LIGHT_TIMER>().ToTextList();
			// Setting the field directly triggers no sync during construction.
			brightness = bikeDisplay.Value.Brightness;
			prevBrightness = brightness;

			SetBackLightTimerAndUnit(bikeDisplay.Value.BackLightTimerEnum);

			BackLightTimerCommand = new Command(async () => await BackLightTimer_Tapped());
		}

		/// <summary>
		/// 画面アタッチ.
		/// </summary>
		public void OnAttachView()
		{
			isActive = true;
			isShowed = false;
			Refresh();
		}

		/// <summary>
		/// 画面デアタッチ.
		/// </summary>
		public void OnDetachView()
		{
			isActive = false;
		}

		/// <summary>
		/// リフレッシュ.
		/// </summary>
		private void Refresh()
		{
			if (!isActive)
			{
				return;
			}
			// Because OnAttachView clears isShowed first, the setter ignores this assignment:
			// brightness keeps the value read in the constructor and nothing is synced.
			Brightness = bikeDisplay.Value.Brightness;

            SetBackLightTimerAndUnit(bikeDisplay.Value.BackLightTimerEnum);
			// From here on, user changes to Brightness are rounded and synced.
			isShowed = true;
		}
		/// <summary>
		/// Its caller does not await it; it copies the rounded field into the configuration and
		/// then syncs.
		/// </summary>
		private async void SyncToBrightness()
		{
			bikeDisplay.Value.Brightness = brightness;
			await bikeDisplay.SyncToCycleComputerAsync();
		}
		private async Task BackLightTimer_Tapped()
		{
			await ShowPickerPopupAsync(AppResources.BackLightTimer, backLightTimerPickerList, backLightTimerPickerListWithoutUnit.IndexOf(BackLightTimer),
			async (sender, arg) =>
			{
				if (arg.Update)
				{
					// The selected picker index is converted to a BACK_LIGHT_TIMER value, and the
					// display text is rebuilt only after the sync has been awaited.
					bikeDisplay.Value.BackLightTimerEnum = arg.SelectedIndex.FindFirstIndexOrDefault<BACK_LIGHT_TIMER>();
					await bikeDisplay.SyncToCycleComputerAsync();
					SetBackLightTimerAndUnit(bikeDisplay.Value.BackLightTimerEnum);
				}
			});

		}
		/// <summary>
		/// Only the ALWAYS check uses the argument; the other branches read the current config value
		/// instead.
		/// </summary>
		private void SetBackLightTimerAndUnit(BACK_LIGHT_TIMER backLightTimerEnum)
		{
			// Every caller here passes bikeDisplay.Value.BackLightTimerEnum, so the argument and
			// the configuration agree. SEC_60 is shown as "1" with the minute unit; any other
			// non-ALWAYS value shows the numeric BackLightTimer with the seconds unit.
			if (backLightTimerEnum == BACK_LIGHT_TIMER.ALWAYS)
			{
				BackLightTimer = AppResources.ON;
				BackLightTimerUnit = string.Empty;
			}
			else if (bikeDisplay.Value.BackLightTimerEnum == BACK_LIGHT_TIMER.SEC_60)
			{
				BackLightTimer = "1";
				BackLightTimerUnit = AppResources.Min;
			}
			else
			{
				BackLightTimer = bikeDisplay.Value.BackLightTimer.ToString();
				BackLightTimerUnit = AppResources.Seconds;
			}
		}
	}
}

/*
 * Lets the user set the current bike's sound volume and click sound, syncing each change to the
 * cycle computer. Volume is bound as a double but stored as an int rounded away from zero. Its
 * setter ignores assignments until Refresh has set isShowed after OnAttachView.
 */
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using System;

namespace DeviceApp.ViewModel
{
	public class C048ViewModel : NotifyPropertyChangedBase
	{
		private readonly BikeSoundConfig BikeSound;
		private bool isActive;
		private bool isShowed;

		private int volume;
		/// <summary>
		/// A sync starts only when the rounded value differs from the previous one; e.g. 7.4 on a
		/// volume of 7 rounds back to 7 and only raises the notification.
		/// </summary>
		public double Volume
		{
			get { return volume; }
			set
			{
				if (volume != value)
				{
					if (isShowed)
					{
						prevVolume = volume;
						var v = (int)Math.Round(value, MidpointRounding.AwayFromZero);
						volume = v;

						if (prevVolume != v)
						{
							SyncToVolume();
						}
						OnPropertyChanged();
					}
				}
			}
		}

		private async void SyncToVolume()
		{
			BikeSound.Value.Volume = volume;
			await BikeSound.SyncToCycleComputerAsync();
		}
		private int prevVolume;

		private bool isClickSound;
		/// <summary>
		/// Setting a different value writes it to the sound configuration and starts a sync that is
		/// not awaited.
		/// </summary>
		public bool IsClickSound
		{
			get { return isClickSound; }
			set
			{
				if (isClickSound != value)
				{
					isClickSound = value;
					OnPropertyChanged();
					ClickSound_Tapped(value);
				}
			}
		}

		public C048ViewModel()
		{
			var cc = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
			BikeSound = cc.CreateCurrentBike().CreateSoundConfig();
			isClickSound = BikeSound.Value.ClickSound;
			volume = BikeSound.Value.Volume;
			prevVolume = volume;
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

			// The setter ignores this, because OnAttachView has just cleared isShowed.
			Volume = BikeSound.Value.Volume;
			// This triggers a sync only if the configuration's ClickSound differs from the field
			// read in the constructor.
			IsClickSound = BikeSound.Value.ClickSound;
			isShowed = true;
		}


		private async void ClickSound_Tapped(bool b)
		{
			BikeSound.Value.ClickSound = b;
			await BikeSound.SyncToCycleComputerAsync();
		}
	}
}

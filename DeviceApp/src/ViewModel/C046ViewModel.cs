/*
 * Shows and edits a bike's GPS settings, and displays one reading of the cycle computer's GPS
 * position. The constructor takes the target cycle computer from the application properties, then
 * loads the bike GPS configuration and the system unit type. It seeds the two switch fields
 * directly, so nothing is synced at startup. OnAttachView marks the view active and reads the GPS
 * information once; OnDetachView only clears the flag. Changing either switch property writes the
 * value into the bike GPS configuration and starts a sync to the cycle computer that is not
 * awaited.
 */
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Resource;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
	public class C046ViewModel : NotifyPropertyChangedBase
	{
		private BikeGPSConfig bikeGPS { get; set; }
		private GpsInformationConfig GpsInfo { get; set; }
		private bool isActive;
		private CycleComputer cycleComputer;
        private readonly bool isSI;

		private bool isGPS;
		/// <summary>
		/// The setter reacts only to a real change: it raises the notification first and then
		/// starts GPS_Toggled without awaiting it, so the setter returns before the sync finishes.
		/// </summary>
		public bool IsGPS
		{
			get { return isGPS; }
			set
			{
				if (isGPS != value)
				{
					isGPS = value;
					OnPropertyChanged();
					GPS_Toggled(value);
				}
			}
		}

		private bool isGPSSpeed;
		public bool IsGPSSpeed
		{
			get { return isGPSSpeed; }
			set
			{
				if (isGPSSpeed != value)
				{
					isGPSSpeed = value;
					OnPropertyChanged();
					GPSSpeed_Toggled(value);
				}
			}
		}

		/// <summary>
		/// The four text properties start as "--" and keep that text until a successful Refresh
		/// replaces them.
		/// </summary>
		private string latitude = "--";
		public string Latitude
		{
			get { return latitude; }
			set
			{
				if (latitude != value)
				{
					latitude = value;
					OnPropertyChanged();
				}
			}
		}

		private string longnitude = "--";
		public string Longnitude
		{
			get { return longnitude; }
			set
			{
				if (longnitude != value)
				{
					longnitude = value;
					OnPropertyChanged();
				}
			}
		}

		private string altitude = "--";
		public string Altitude
		{
			get { return altitude; }
			set
			{
				if (altitude != value)
				{
					altitude = value;
					OnPropertyChanged();
				}
			}
		}

		private string acquisitionStatus = "--";
		public string AcquisitionStatus
		{
			get { return acquisitionStatus; }
			set
			{
				if (acquisitionStatus != value)
				{
					acquisitionStatus = value;
					OnPropertyChanged();
				}
			}
		}

		public C046ViewModel()
		{
			cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
			bikeGPS = cycleComputer.CreateCurrentBike().CreateGPSConfig();
			var config = cycleComputer.CreateSystemConfig1();
            // The unit type is read only once, here; SetAltitude uses it to choose meters or feet
            // for the rest of this view model's life.
            this.isSI = config.Value.UnitType == CacheDataProvider.UNIT_TYPE.SI;
            // Setting the fields rather than the properties keeps the toggle handlers from
            // running, so nothing is synced back during construction.
            isGPS = bikeGPS.Value.Validation;
			isGPSSpeed = bikeGPS.Value.Speed;
		}

		/// <summary>
		/// 画面アタッチ.
		/// </summary>
		public async Task OnAttachView()
		{
			isActive = true;
			await Refresh();
		}

		/// <summary>
		/// 画面デタッチ.
		/// </summary>
		public void OnDetachView()
		{
			isActive = false;
		}

		/// <summary>
		/// リフレッシュ.
		/// </summary>
		private async Task Refresh()
		{
			if (!isActive)
			{
				return;
			}

			GpsInfo = cycleComputer.CreateGpsInformationConfig();
			// A new GPS information config is created on every refresh; if reading it fails, the
			// texts shown so far are kept.
			if (!await GpsInfo.ReadAndRegisterAsync())
			{
				return;
			}
			Longnitude = SetLongitude();
			Latitude = SetLatitude();
			Altitude = SetAltitude();
			AcquisitionStatus = GpsInfo.Value.GPSStatus.ToText();
		}

		private async void GPS_Toggled(bool b)
		{
			bikeGPS.Value.Validation = b;
			await bikeGPS.SyncToCycleComputerAsync();
		}
		private async void GPSSpeed_Toggled(bool b)
		{
			bikeGPS.Value.Speed = b;
			await bikeGPS.SyncToCycleComputerAsync();
		}

		private string SetLongitude()
		{
			if (GpsInfo.Value.PresentLongnitude)
			{
				// Five decimal places, e.g. 139.7 becomes "139.70000"; AppResources.Empty is shown
				// when no longitude is present.
				return GpsInfo.Value.Longitude.ToString("F5");
			}
			return AppResources.Empty;
		}

		private string SetLatitude()
		{
			if (GpsInfo.Value.PresentLatitude)
			{
				return GpsInfo.Value.Latitude.ToString("F5");
			}
			return AppResources.Empty;
		}

		private string SetAltitude()
		{
			if (GpsInfo.Value.PresentAltitude)
			{
				// The raw altitude is divided by 1000 and, for non-SI, converted to feet. For
				// example, a raw 123456 gives "123.456" with the meter unit, or 123.456 × 3.28084
				// = "405.039" with the feet unit.
				var f = "{0:F3} " + (isSI ? AppResources.MeterUnit : AppResources.FeetUnit);

				var d = GpsInfo.Value.Altitude / 1000.0;
				if(!isSI)
				{
					d *= 3.28084;
				}
				return string.Format(f,d);
			}
			return AppResources.Empty;
		}

	}
}

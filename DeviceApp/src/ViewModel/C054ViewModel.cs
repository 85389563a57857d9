/*
 * Backs a rider-profile settings screen. It loads a rider config and two system configs from the
 * cycle computer stored in the application properties, formats their values into bindable strings,
 * and writes the user's edits back. OnAttachView marks the view active, pulls the rider config
 * from SyvoTor and then calls Refresh, which copies the config into the display properties;
 * OnDetachView stops further refreshes. Each tap command opens a popup whose callback updates
 * riderConfig.Value, then the display string, then pushes the config to the cycle computer and,
 * for most fields, to SyvoTor. Weight is shown in kg or lb by the unit setting but stored in SI,
 * and the power and heart-rate zone texts are recomputed from FTP and maximum heart rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

using CacheDataProvider;
using DeviceApp.Commands;
using DeviceApp.Common;
using DeviceApp.Resource;
using DeviceApp.View;
using static DeviceApp.View.Popup.NumberPicker1Plus1;
using DeviceApp.View.Popup;
using Rg.Plugins.Popup.Services;

using DeviceApp.Model;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Model.Common;
using DeviceApp.Model.SyvoTor;

namespace DeviceApp.ViewModel
{
	public class C054ViewModel : NotifyPropertyChangedBase
	{
		/// <summary>
		/// Read from the wizard state on every get; no change notification is raised for it, so a
		/// binding only sees the value current when it reads.
		/// </summary>
		public bool IsWizard => Model.WizardManage.IsWizardRunning;

		private string name;
		public string Name
		{
			get { return name; }
			set
			{
				// Raises PropertyChanged only when the value really changes; the other
				// backing-field properties below follow the same pattern, so setting an equal
				// value is a no-op for bindings.
				if (this.name != value)
				{
					this.name = value;
                    OnPropertyChanged("Name");
                }
			}
		}

		private string weight;
		public string Weight
		{
			get { return weight; }
			set
			{
                if (this.weight != value)
                {
                    this.weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }

		/// <summary>
		/// Unit label for the weight row, chosen once in the constructor from the unit setting; it
		/// is a plain auto-property and raises no change notification.
		/// </summary>
		public string WeightFormat { get; set; }

		private string ftp;
		public string FTP
        {
			get { return ftp; }
			set
			{
                if (this.ftp != value)
                {
                    this.ftp = value;
                    OnPropertyChanged("FTP");
                }
            }
        }

		private string maxHeartRate;
		public string MaxHeartRate
        {
			get { return maxHeartRate; }
			set
			{
                if (this.maxHeartRate != value)
                {
                    this.maxHeartRate = value;
                    OnPropertyChanged("MaxHeartRate");
                }
            }
        }

		private string minHeartRate;
		public string MinHeartRate
        {
			get { return minHeartRate; }
			set
			{
                if (this.minHeartRate != value)
                {
                    this.minHeartRate = value;
                    OnPropertyChanged("MinHeartRate");
                }
            }
        }

		private string voTwoMax;
		public string VOTwoMax
        {
			get { return voTwoMax; }
			set
			{
                if (this.voTwoMax != value)
                {
                    this.voTwoMax = value;
                    OnPropertyChanged("VOTwoMax");
                }
            }
        }

		private string gender;
		public string Gender
        {
			get { return gender; }
			set
			{
                if (this.gender != value)
                {
                    this.gender = value;
                    OnPropertyChanged("Gender");
                }
            }
        }

		private string birthday;
		public string Birthday
        {
			get { return birthday; }
			set
			{
                if (this.birthday != value)
                {
                    this.birthday = value;
                    OnPropertyChanged("Birthday");
                }
            }
        }

		private string powerLevel1;
		public string PowerLevel1
        {
			get { return powerLevel1; }
			set
			{
				if (this.powerLevel1 != value)
				{
					this.powerLevel1 = value;
					OnPropertyChanged("PowerLevel1");
				}
			}
		}

		private string powerLevel2;
		public string PowerLevel2
		{
			get { return powerLevel2; }
			set
			{
				if (this.powerLevel2 != value)
				{
					this.powerLevel2 = value;
					OnPropertyChanged("PowerLevel2");
				}
			}
		}

		private string powerLevel3;
		public string PowerLevel3
		{
			get { return powerLevel3; }
			set
			{
				if (this.powerLevel3 != value)
				{
					this.powerLevel3 = value;
					OnPropertyChanged("PowerLevel3");
				}
			}
		}

		private string powerLevel4;
		public string PowerLevel4
		{
			get { return powerLevel4; }
			set
			{
				if (this.powerLevel4 != value)
				{
					this.powerLevel4 = value;
					OnPropertyChanged("PowerLevel4");
				}
			}
		}

		private string powerLevel5;
		public string PowerLevel5
		{
			get { return powerLevel5; }
			set
			{
				if (this.powerLevel5 != value)
				{
					this.powerLevel5 = value;
					OnPropertyChanged("PowerLevel5");
				}
			}
		}

		private string powerLevel6;
		public string PowerLevel6
		{
			get { return powerLevel6; }
			set
			{
				if (this.powerLevel6 != value)
				{
					this.powerLevel6 = value;
					OnPropertyChanged("PowerLevel6");
				}
			}
		}

		private string powerLevel7;
		public string PowerLevel7
		{
			get { return powerLevel7; }
			set
			{
				if (this.powerLevel7 != value)
				{
					this.powerLevel7 = value;
					OnPropertyChanged("PowerLevel7");
				}
			}
		}


		/// <summary>
		/// Produces text like "{low} W - {high} W" using the watt unit resource; used for the five
		/// middle power levels, while the first and last levels are open-ended and built by hand.
		/// </summary>
		private readonly string PowerLevelFormat = "{0} " + AppResources.WattUnit + " - {1} " + AppResources.WattUnit;

		private string heartRateZone1;
		public string HeartRateZone1
		{
			get { return heartRateZone1; }
			set
			{
				if (this.heartRateZone1 != value)
				{
					this.heartRateZone1 = value;
					OnPropertyChanged("HeartRateZone1");
				}
			}
		}

		private string heartRateZone2;
		public string HeartRateZone2
		{
			get { return heartRateZone2; }
			set
			{
				if (this.heartRateZone2 != value)
				{
					this.heartRateZone2 = value;
					OnPropertyChanged("HeartRateZone2");
				}
			}
		}

		private string heartRateZone3;
		public string HeartRateZone3
		{
			get { return heartRateZone3; }
			set
			{
				if (this.heartRateZone3 != value)
				{
					this.heartRateZone3 = value;
					OnPropertyChanged("HeartRateZone3");
				}
			}
		}

		private string heartRateZone4;
		public string HeartRateZone4
		{
			get { return heartRateZone4; }
			set
			{
				if (this.heartRateZone4 != value)
				{
					this.heartRateZone4 = value;
					OnPropertyChanged("HeartRateZone4");
				}
			}
		}

		private string heartRateZone5;
		public string HeartRateZone5
		{
			get { return heartRateZone5; }
			set
			{
				if (this.heartRateZone5 != value)
				{
					this.heartRateZone5 = value;
					OnPropertyChanged("HeartRateZone5");
				}
			}
		}

		/// <summary>
		/// Same two-bound pattern as PowerLevelFormat but with the beats-per-minute unit; used for
		/// the first four heart-rate zones.
		/// </summary>
		private readonly string HeartRateZoneFormat = "{0} " + AppResources.BeatPerMinuteUnit + " - {1} " + AppResources.BeatPerMinuteUnit;

		public ICommand NameCommand { get; }
		public ICommand WeightCommand { get; }
		public ICommand FTPCommand { get; }
		public ICommand MMPCommand { get; }
		public ICommand PowerLevelCommand { get; }
		public ICommand MaxHeartRateCommand { get; }
		public ICommand MinHeartRateCommand { get; }
		public ICommand HeartRateZoneCommand { get; }
		public ICommand VOTwoMaxCommand { get; }
		public ICommand GenderCommand { get; }
		public ICommand BirthdayCommand { get; }
		public ICommand NextCommand { get; }


		/// <summary>
		/// Starts as the collapsed icon; the toggle commands switch it to p0016_icon.png while the
		/// zone list is shown and back to p0015_icon.png when hidden.
		/// </summary>
		private string powerLevelLinkImageSource = "p0015_icon.png";
		public string PowerLevelLinkImageSource
		{
			get { return powerLevelLinkImageSource; }
			set
			{
				if (this.powerLevelLinkImageSource != value)
				{
					this.powerLevelLinkImageSource = value;
					OnPropertyChanged("PowerLevelLinkImageSource");
				}
			}
		}

		private bool powerLevelVisibility;
		public bool PowerLevelVisibility
		{
			get { return powerLevelVisibility; }
			set
			{
				if (this.powerLevelVisibility != value)
				{
					this.powerLevelVisibility = value;
					OnPropertyChanged("PowerLevelVisibility");
				}
			}
		}

		private string heartRateZoneLinkImageSource = "p0015_icon.png";
		public string HeartRateZoneLinkImageSource
		{
			get { return heartRateZoneLinkImageSource; }
			set
			{
				if (this.heartRateZoneLinkImageSource != value)
				{
					this.heartRateZoneLinkImageSource = value;
					OnPropertyChanged("HeartRateZoneLinkImageSource");
				}
			}
		}

		private bool heartRateZoneVisibility;
		public bool HeartRateZoneVisibility
		{
			get { return heartRateZoneVisibility; }
			set
			{
				if (this.heartRateZoneVisibility != value)
				{
					this.heartRateZoneVisibility = value;
					OnPropertyChanged("HeartRateZoneVisibility");
				}
			}
		}

		/// <summary>
		/// True between OnAttachView and OnDetachView; Refresh does nothing while it is false.
		/// </summary>
		private bool isActive;
		/// <summary>
		/// Picker limits for weight in the displayed unit; the pound limits are the kilogram limits
		/// times 2.20462 rounded to one decimal (20 kg gives 44.1 lb, 400 kg gives 881.8 lb).
		/// </summary>
		private readonly decimal weightMax;
		private readonly decimal weightMin;
		/// <summary>
		/// Gender texts in enum order; Gender_Tapped maps the picked index back to the enum by that
		/// same order, so the two must stay aligned.
		/// </summary>
		private IList<string> GenderPickerList;
		private readonly bool isSI;
		private RiderConfig riderConfig;
		private SystemConfig1 system1Config;
		private SystemConfig3 system3Config;

		public C054ViewModel(INavigation navi)
		{
			// インスタンスの生成
			var cycleComputer = (Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as Model.CycleComputer.CycleComputer);
			this.riderConfig = cycleComputer.CreateRiderConfig();
			this.system1Config = cycleComputer.CreateSystemConfig1();
			this.system3Config = cycleComputer.CreateSystemConfig3();

			// 体重単位切り替え
			this.isSI = (this.system1Config.Value.UnitType == UNIT_TYPE.SI);
			if(this.isSI){
				this.WeightFormat = AppResources.KilogramUnit;
				this.weightMin = 20.0m;
				this.weightMax = 400.0m;
			}else{
				this.WeightFormat = AppResources.PoundUnit;
				this.weightMin = 44.1m;
				this.weightMax = 881.8m;
			}

            // 性別設定値
            this.GenderPickerList = CacheDataDefineExtends.ToTextList(EnumUtility.AsEnumerable<GENDER>());

			// Zone texts are computed from the config values as created here; later they are
			// recomputed only after FTP or maximum heart rate is edited.
			SetPowerLevel();
			SetHeartRateZone();

			// Assigned to the backing fields rather than the properties, so no notifications fire
			// while the object is still being built; both zone lists start collapsed.
			this.powerLevelVisibility = false;
			this.heartRateZoneVisibility = false;

			this.MMPCommand = new Command(async () =>
			{
				// Firmware older than the given version cannot use the MMP screen, so the user is
				// first offered the update path instead.
				bool fwUpdateRequired = FirmwareVersionChecker.IsOlder(cycleComputer.Value.FirmwareVersion, FirmwareVersionChecker.CA600Version.V_20190131_03);

				if(fwUpdateRequired)
				{
					// Cancelling the alert leaves the user on this screen with nothing pushed.
					var isOk = await Application.Current.MainPage.DisplayAlert("", AppResources.C001FwUpdateRequired, AppResources.OK, AppResources.Cancel);
					if(isOk)
					{
						// The update screen is pushed modally, whereas the MMP screen in the else
						// branch joins the normal navigation stack.
						await NavigationU.SafePushModalAsync(navi, new C016(), animated: true);
					}
				}
				else
				{
					await NavigationU.SafePushAsync(navi, new C057(), animated: true);
				}
            });
			this.PowerLevelCommand = new Command(() =>
			{
				// Flipping visibility first lets the icon be chosen from the new state: becoming
				// visible selects p0016_icon.png.
				this.PowerLevelVisibility = !this.PowerLevelVisibility;
				this.PowerLevelLinkImageSource = (this.PowerLevelVisibility ? "p0016_icon.png" : "p0015_icon.png");
			});

			this.HeartRateZoneCommand = new Command(() =>
			{
				this.HeartRateZoneVisibility = !this.HeartRateZoneVisibility;
				this.HeartRateZoneLinkImageSource = (this.HeartRateZoneVisibility ? "p0016_icon.png" : "p0015_icon.png");
			});

			this.NextCommand = new Command(async () =>
			{
				await NavigationU.SafePushAsync(navi, new C021(), animated: true);
            });

            // Each edit command delegates to an async void handler, so the command returns as soon
            // as the popup is opened and exceptions in the handlers do not reach the caller.
            this.NameCommand = new Command(() => this.Name_Tapped());
			this.WeightCommand = new Command(() => this.Weight_Tapped());
            this.FTPCommand = new Command(() => this.FTP_Tapped());
			this.MaxHeartRateCommand = new Command(() => this.MaxHeartRate_Tapped());
            this.MinHeartRateCommand = new Command(() => this.MinHeartRate_Tapped());
            this.VOTwoMaxCommand = new Command(() => this.VOTwoMax_Tapped());
			this.GenderCommand = new Command(() => this.Gender_Tapped());
			this.BirthdayCommand = new Command(() => this.Birthday_Tapped());
		}

        /// <summary>
        /// async void because it is called as a view lifecycle hook; the caller cannot await the
        /// sync, so the displayed values appear only after SyvoTor answers.
        /// </summary>
        public async void OnAttachView()
        {
            this.isActive = true;

            // The rider config is first pulled from SyvoTor so Refresh shows the latest values;
            // the true flag differs from the false passed by the edit handlers after pushing.
            await SyvoTorViewModel.Execute(async (canceller) =>
            {
                await this.riderConfig.SyncWithSyvoTorAsync();
            }, true);

            // If the view was detached while the sync was running, isActive is false by now and
            // this call does nothing.
            this.Refresh();
        }

        public void OnDetachView()
        {
            this.isActive = false;
        }

        /// <summary>
        /// Copies every rider field into its display string in the formats the pickers use, so
        /// IndexOf in the tap handlers can find the current entry.
        /// </summary>
        private void Refresh()
        {
            if (this.isActive == false)
            {
                return;
            }

            this.Name = this.riderConfig.Value.Name;
            float weight = this.riderConfig.Value.Weight;
            if(this.isSI == false){
                // Stored weight is SI; for imperial display it is multiplied by 2.20462, e.g. 70
                // kg becomes 154.3234 and is shown as "154.3".
                weight = (float)(weight * 2.20462);
            }
            var weightString = weight.ToString("F1");
            this.Weight = weightString;
            string ftpString = this.riderConfig.Value.FTP.ToString();
            this.FTP = ftpString;
            this.MaxHeartRate = this.riderConfig.Value.MaxHeartRate.ToString();
            this.MinHeartRate = this.riderConfig.Value.MinHeartRate.ToString();
            // One decimal matches the "F1" entries of the VO2max picker, so the current value can
            // be located in the list.
            var votwomax = this.riderConfig.Value.VoxTwoMax.ToString("F1");
            this.VOTwoMax = votwomax;
            var gender = this.riderConfig.Value.Gender.ToText(); ;
            this.Gender = gender;
            // The birthday is formatted by the date order chosen in the third system config.
            string birthdayString = this.system3Config.Value.DateType.ToDateString(this.riderConfig.Value.Birthday);
            this.Birthday = birthdayString;
        }

		#region Command
        private async void Name_Tapped()
        {
            // Message combines the Name resource with this class's runtime type name; input is
            // limited to 64 characters.
            var param = new EditorPopup.TextParam.Builder()
                .Title(AppResources.Name)
                .Message(AppResources.Name + this.GetType().Name)
                .Value(this.Name)
                .UnnecessaryInputFilter().MaxLength(64)
                .Build();
            await this.ShowEditorPopupAsync(
                param,
                async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        // The name has no update time of its own; FTP's is left as it is.
                        this.riderConfig.Value.Name = arg.EditText;
                        this.Name = arg.EditText;

                        // The cycle computer is updated before SyvoTor; the SyvoTor push is run
                        // through SyvoTorViewModel.Execute with the flag set to false.
                        await riderConfig.SyncToCycleComputerAsync();

                        await SyvoTorViewModel.Execute((canceller) =>
                        {
                            return this.riderConfig.SyncToSyvoTorAsync();
                        }, false);
                    }
                });
        }

        private async void Weight_Tapped()
        {
            // The popup range uses the limits of the displayed unit, so an imperial user picks
            // between 44.1 and 881.8 lb.
            var unit = this.isSI ? AppResources.KilogramUnit : AppResources.PoundUnit;
			await this.ShowNumberPicker1Plus1PopupAsync(
                AppResources.WeightTaijyu,
                this.Weight,
				unit,
				(float)this.weightMin,
                (float)this.weightMax,
                async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        float weight = arg.Value;
                        // The display keeps the value in the unit the user picked; only the stored
                        // copy is converted.
                        this.Weight = weight.ToString("F1");

                        //内部はSIで保存しているため、単位がlbの場合はSIに換算する
                        if (this.isSI == false)
                        {
                            // Dividing by the same 2.20462 factor Refresh multiplies by, so a
                            // picked 154.3 lb is stored as about 69.99 kg.
                            weight = (float)(weight / 2.20462);
                        }
                        this.riderConfig.Value.Weight = weight;
                        //最終更新日時は現在時刻とする
                        this.riderConfig.WeightUpdateDateTime = DateTime.UtcNow;

						await this.riderConfig.SyncToCycleComputerAsync();

						await SyvoTorViewModel.Execute((canceller) =>
						{
							return this.riderConfig.SyncToSyvoTorAsync();
						}, false);
					}
				});
		}

		private async void FTP_Tapped()
		{
            // FTP choices run from 30 to 3000 watts with no decimals; pickerList holds the
            // parseable numbers and textList the labels shown.
            var (pickerList, textList) = NumberPickerListMaker.MakeRange((decimal)30, (decimal)3000, AppResources.WattUnit, "F0");
			await this.ShowPickerPopupAsync(
                AppResources.FTP, 
                textList,
                pickerList.IndexOf(((int)this.riderConfig.Value.FTP).ToString()),
				async (sender, arg) =>
				{
					if (arg.Update)
					{
						int newFtp;
						// If the picked entry is not an integer, nothing is stored, synced or
						// recalculated.
						if (int.TryParse(pickerList[arg.SelectedIndex], out newFtp))
						{
							this.riderConfig.Value.FTP = newFtp;
							this.FTP = this.riderConfig.Value.FTP.ToString();
                            //最終更新日時は現在時刻とする
							this.riderConfig.Value.FTPLastUpdateDate = Utility.ConvertDateTimeToUnixMilliTime(DateTime.UtcNow);

							// Here SyvoTor is pushed before the cycle computer, the reverse of the
							// other handlers, and the power levels are rebuilt only after both
							// pushes finish.
							await SyvoTorViewModel.Execute((canceller) =>
							{
								return this.riderConfig.SyncToSyvoTorAsync();
							}, false);

							await riderConfig.SyncToCycleComputerAsync();

							this.SetPowerLevel();
						}
					}
				});
		}

        private async void MaxHeartRate_Tapped()
        {
            // The lower bound is at least 71 and always above the current minimum, e.g. a minimum
            // of 80 gives choices from 81 to 300, so maximum stays greater than minimum.
            var (pickerList, textList) = NumberPickerListMaker.MakeRange((decimal)Math.Max(71, this.riderConfig.Value.MinHeartRate + 1), 300, AppResources.BeatPerMinuteUnit, "F0");
			await this.ShowPickerPopupAsync(
                AppResources.HeartRateMax, 
                textList, 
                pickerList.IndexOf(this.MaxHeartRate),
				async (sender, arg) =>
				{
					if (arg.Update)
					{
                        // int.Parse is used directly because every pickerList entry comes from the
                        // "F0" range and is a whole number.
                        int newHeartRateMax = int.Parse(pickerList[arg.SelectedIndex]);
                        this.riderConfig.Value.MaxHeartRate = newHeartRateMax;
						// Only the cycle computer is updated for this field; the heart-rate zones
						// are then rebuilt from the new maximum.
						this.MaxHeartRate = newHeartRateMax.ToString();
						await riderConfig.SyncToCycleComputerAsync();
						SetHeartRateZone();
					}
				});
        }

		private async void MinHeartRate_Tapped()
		{
            // The upper bound is at most 179 and always below the current maximum, e.g. a maximum
            // of 150 gives choices from 0 to 149.
            var (pickerList, textList) = NumberPickerListMaker.MakeRange(0, Math.Min(179, this.riderConfig.Value.MaxHeartRate - 1), AppResources.BeatPerMinuteUnit, "F0");
			await this.ShowPickerPopupAsync(
                AppResources.HeartRateMin, 
                textList,
                pickerList.IndexOf(this.MinHeartRate),
				async (sender, arg) =>
				{
					if (arg.Update)
					{
                        int newHeartRateMin = int.Parse(pickerList[arg.SelectedIndex]);
                        this.riderConfig.Value.MinHeartRate = newHeartRateMin;
                        this.MinHeartRate = newHeartRateMin.ToString();
						// Minimum heart rate plays no part in the zone texts, so SetHeartRateZone
						// is not called here.
						await riderConfig.SyncToCycleComputerAsync();
					}
				});
		}

		private async void VOTwoMax_Tapped()
		{
            // VO2max choices run from 3.5 to 100.0 with one decimal, matching the "F1" string
            // Refresh writes into VOTwoMax.
            var (pickerList, textList) = NumberPickerListMaker.MakeRange((decimal)3.5, (decimal)100.0, AppResources.C054VOTwoMaxUnit, "F1");

			await this.ShowPickerPopupAsync(
                AppResources.VO2MAX, 
                textList,
				pickerList.IndexOf(this.VOTwoMax),
				async (sender, arg) =>
				{
					if (arg.Update)
					{
						// Parsed with the current culture, the same one that produced the list
						// entries.
						float newVo2Max = float.Parse(pickerList[arg.SelectedIndex]);
                        this.riderConfig.Value.VoxTwoMax = newVo2Max;
                        this.VOTwoMax = newVo2Max.ToString("F1");
						await riderConfig.SyncToCycleComputerAsync();
					}
				});
		}

		private async void Gender_Tapped()
		{
			await this.ShowPickerPopupAsync(
                AppResources.Sex, 
                this.GenderPickerList,
				this.GenderPickerList.IndexOf(this.Gender),
				async (sender, arg) =>
				{
					if (arg.Update)
					{
						// The index is turned back into the enum by enum order; an index with no
						// matching member falls to FindFirstOrDefault's default.
						this.riderConfig.Value.Gender = EnumUtility.FindFirstOrDefault<GENDER>(arg.SelectedIndex);
                        this.Gender = this.riderConfig.Value.Gender.ToText();
						await riderConfig.SyncToCycleComputerAsync();

						await SyvoTorViewModel.Execute((canceller) =>
						{
							return this.riderConfig.SyncToSyvoTorAsync();
						}, false);
					}
				});
        }

        private async void Birthday_Tapped()
        {
            // The stored birthday is the initial date shown by the popup.
            var nowValue = this.riderConfig.Value.Birthday;

			// The popup reports its result through MessagingCenter rather than a callback, so the
			// handler is subscribed below under the BirthDay resource key.
			await PopupNavigation.Instance.PushAsync(
                new BirthdayPickerPopup(AppResources.BirthDay, nowValue), true);

			MessagingCenter.Subscribe<BirthdayPickerPopupViewModel, Types.BirthdayPickerResult>(this, AppResources.BirthDay, async (sender, arg) =>
            {
                if (arg.Update)
                {
                    // Year, month and day are stored as separate fields; Refresh later reads them
                    // back through the combined Birthday value.
                    this.riderConfig.Value.BirthdayYear = arg.SelectedDate.Year;
                    this.riderConfig.Value.BirthdayMonth = arg.SelectedDate.Month;
                    this.riderConfig.Value.BirthdayDay = arg.SelectedDate.Day;
                    // Formatted with the same date order Refresh uses, so the display does not
                    // change format after an edit.
                    this.Birthday = this.system3Config.Value.DateType.ToDateString(arg.SelectedDate);
                    await riderConfig.SyncToCycleComputerAsync();

                    await SyvoTorViewModel.Execute((canceller) =>
                    {
                        return this.riderConfig.SyncToSyvoTorAsync();
                    }, false);
                }

                //1回購読したら削除する
                MessagingCenter.Unsubscribe<BirthdayPickerPopupViewModel, Types.BirthdayPickerResult>(this, AppResources.BirthDay);
            });
        }
		#endregion

		/// <summary>
		/// Builds seven power levels from FTP by the percentages 56, 76, 91, 106, 121 and 151. Each
		/// upper bound is 0.1 W below the next lower bound so the one-decimal ranges do not
		/// overlap. For FTP 200: "- 111.9 W", "112.0 W - 151.9 W", "152.0 W - 181.9 W", "182.0 W -
		/// 211.9 W", "212.0 W - 241.9 W", "242.0 W - 301.9 W", "302.0 W -".
		/// </summary>
		private void SetPowerLevel()
		{
			var ftp = this.riderConfig.Value.FTP;
			var ftp_1 = (ftp * 0.56 - 0.1).ToString("F1");
			var ftp_2 = (ftp * 0.56).ToString("F1");
			var ftp_3 = (ftp * 0.76 - 0.1).ToString("F1");
			var ftp_4 = (ftp * 0.76).ToString("F1");
			var ftp_5 = (ftp * 0.91 - 0.1).ToString("F1");
			var ftp_6 = (ftp * 0.91).ToString("F1");
			var ftp_7 = (ftp * 1.06 - 0.1).ToString("F1");
			var ftp_8 = (ftp * 1.06).ToString("F1");
			var ftp_9 = (ftp * 1.21 - 0.1).ToString("F1");
			var ftp_10 = (ftp * 1.21).ToString("F1");
			var ftp_11 = (ftp * 1.51 - 0.1).ToString("F1");
			var ftp_12 = (ftp * 1.51).ToString("F1");

			// The first level has no lower bound and the last has no upper bound, so neither uses
			// PowerLevelFormat.
			PowerLevel1 = "- " + ftp_1 + " " + AppResources.WattUnit;
			PowerLevel2 = string.Format(this.PowerLevelFormat, ftp_2, ftp_3);
			PowerLevel3 = string.Format(this.PowerLevelFormat, ftp_4, ftp_5);
			PowerLevel4 = string.Format(this.PowerLevelFormat, ftp_6, ftp_7);
			PowerLevel5 = string.Format(this.PowerLevelFormat, ftp_8, ftp_9);
			PowerLevel6 = string.Format(this.PowerLevelFormat, ftp_10, ftp_11);
			PowerLevel7 = ftp_12 + " " + AppResources.WattUnit + " -";
		}

		/// <summary>
		/// Builds five heart-rate zones at 50, 60, 70, 80 and 90 percent of maximum heart rate;
		/// adjacent zones share the same bound with no offset. For a maximum of 190: 95.0-114.0,
		/// 114.0-133.0, 133.0-152.0, 152.0-171.0 and "171.0 bpm -".
		/// </summary>
		private void SetHeartRateZone()
		{
			var maxHR = this.riderConfig.Value.MaxHeartRate;
			var max_hr_1 = (maxHR * 0.5).ToString("F1");
			var max_hr_2 = (maxHR * 0.60).ToString("F1");
			var max_hr_3 = (maxHR * 0.60).ToString("F1");
			var max_hr_4 = (maxHR * 0.70).ToString("F1");
			var max_hr_5 = (maxHR * 0.70).ToString("F1");
			var max_hr_6 = (maxHR * 0.80).ToString("F1");
			var max_hr_7 = (maxHR * 0.80).ToString("F1");
			var max_hr_8 = (maxHR * 0.90).ToString("F1");
			var max_hr_9 = (maxHR * 0.90).ToString("F1");

			HeartRateZone1 = string.Format(this.HeartRateZoneFormat, max_hr_1, max_hr_2);
			HeartRateZone2 = string.Format(this.HeartRateZoneFormat, max_hr_3, max_hr_4);
			HeartRateZone3 = string.Format(this.HeartRateZoneFormat, max_hr_5, max_hr_6);
			HeartRateZone4 = string.Format(this.HeartRateZoneFormat, max_hr_7, max_hr_8);
			// The top zone is open-ended, so it is built by hand instead of with
			// HeartRateZoneFormat.
			HeartRateZone5 = max_hr_9 + " " + AppResources.BeatPerMinuteUnit + " -";
        }
	}
}

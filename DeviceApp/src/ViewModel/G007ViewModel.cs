/*
 * Shows the signed-in user's profile (nickname, gender, birthday, weight and FTP) and lets each
 * field be edited through a popup. Every edit changes the cached users object, sends it with
 * PutUsers through SyvoTorViewModel.Execute, replaces users with the returned object, and raises
 * change notices for the affected display properties. Refresh fetches the user again and raises
 * notices only for the values that differ. All display properties read users directly and fall
 * back to empty or null while it is null, so users being null doubles as the logged-out state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.SyvoTor;
using Xamarin.Forms;
using DeviceApp.Model.DeviceApp;
using DeviceApp.Resource;
using DeviceApp.View;
using Rg.Plugins.Popup.Services;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel.Types;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// Weight is stored in kilograms on users; when the configured unit type is not SI, the weight
    /// is converted to pounds for display and picking, and converted back on save.
    /// </summary>
    public class G007ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Read once at construction, so a later change of unit type in the config is not seen by
        /// this instance.
        /// </summary>
        private readonly bool isSI =
            App.GetDeviceAppConfigAccessor().GetDeviceAppConfig().UnitType == UNIT_TYPE.SI;

        private readonly DeviceAppConfig devConfig = App.GetDeviceAppConfigAccessor().GetDeviceAppConfig();

        private float weightMin;
        private float weightMax;

        /// <summary>
        /// Pounds per kilogram. With it the pound limits below match the kilogram ones: 20 ×
        /// 2.20462 ≈ 44.1 and 400 × 2.20462 ≈ 881.8.
        /// </summary>
        private static readonly double coefficientForlb = 2.20462;

        /// <summary>
        /// Null until Refresh succeeds. Every edit handler does nothing when it is null, and the
        /// handlers replace it with the server's reply after each PUT.
        /// </summary>
        private Users users;

        public G007ViewModel()
        {
            RefreshCommand = new Command(() => Refresh());

            if (isSI)
            {
                weightMin = 20f;
                weightMax = 400;
                string _ = AppResources.KilogramUnit;
            }
            else
            {
                weightMin = 44.1f;
                weightMax = 881.8f;
                string _ = AppResources.PoundUnit;
            }

            // Opens a text editor of up to 64 characters that starts with the current nickname.
            // Only a confirmed edit (arg.Update) is saved.
            UserNameCommand = new Command(async () =>
            {
                var textParam = new EditorPopup.TextParam.Builder()
                                .Title(AppResources.Username)
                                .Message(AppResources.Username + this.GetType().Name)
                                .Value(Nickname)
                                .MaxLength(64)
                                .UnnecessaryInputFilter()
                                .Build();
                await ShowEditorPopupAsync(textParam, async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        if (users != null)
                        {
                            users.Nickname = arg.EditText;
                            // The reference returned by Execute replaces the cached user, so later
                            // edits build on the server's copy.
                            users = await SyvoTorViewModel.Execute<DeviceApp.Model.SyvoTor.Users>(async (canceler) => await App.GetSyvoTorAccessor().PutUsers(users, true), true);
                            OnPropertyChanged("Nickname");
                        }
                    }
                });
            }
            );

            GenderCommand = new Command(async () =>
            {
                IList<string> pickerList = new List<string>();
                pickerList.Add(AppResources.NA);
                pickerList.Add(AppResources.Female);
                pickerList.Add(AppResources.Male);

                // Stays 0 when the gender is unset, so the NA row is preselected.
                int gsn = 0;
                switch (this.Gender)
                {
                    case null:
                        break;
                    case GENDER.SECRET:
                        gsn = pickerList.IndexOf(AppResources.NA);
                        break;
                    case GENDER.FEMALE:
                        gsn = pickerList.IndexOf(AppResources.Female);
                        break;
                    case GENDER.MALE:
                        gsn = pickerList.IndexOf(AppResources.Male);
                        break;
                    default:
                        // Any GENDER value other than the three handled here throws before the
                        // popup opens.
                        throw new NotSupportedException();
                }

                await PopupNavigation.Instance.PushAsync(new PickerPopup(AppResources.Sex, pickerList, gsn));
                // The result comes back over MessagingCenter, keyed by the same resource string
                // used as the popup title. The subscription is made after the popup has been
                // pushed, and the handler removes it again.
                MessagingCenter.Subscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.Sex, async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        System.Console.WriteLine(arg.SelectedIndex);
                        if (users != null)
                        {
                            // The chosen row is mapped back to a GENDER by comparing its text with
                            // the same resource strings used to build the list.
                            if (pickerList[arg.SelectedIndex].Equals(AppResources.NA))
                            {
                                users.Gender = GENDER.SECRET;
                            }
                            else if (pickerList[arg.SelectedIndex].Equals(AppResources.Female))
                            {
                                users.Gender = GENDER.FEMALE;
                            }
                            else if (pickerList[arg.SelectedIndex].Equals(AppResources.Male))
                            {
                                users.Gender = GENDER.MALE;
                            }
                            else
                            {
                                throw new NotSupportedException();
                            }
                            users = await SyvoTorViewModel.Execute(async (canceler) => await App.GetSyvoTorAccessor().PutUsers(users, true), true);
                            OnPropertyChanged("Gender");
                        }
                    }
                    // Runs whether the user confirmed or cancelled, so each tap leaves at most one
                    // live subscription.
                    MessagingCenter.Unsubscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.Sex);
                });
            });

            BirthdayCommand = new Command(async () =>
            {
                // Opens the picker at 1970-01-01 when no birthday is stored or the stored text
                // does not parse.
                await PopupNavigation.Instance.PushAsync(new BirthdayPickerPopup(AppResources.BirthDay, this.Birthday ?? new DateTime(1970, 1, 1)));
                MessagingCenter.Subscribe<BirthdayPickerPopupViewModel, BirthdayPickerResult>(this, AppResources.BirthDay, async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        System.Console.WriteLine(DateType.ToDateString(arg.SelectedDate));
                        if (users != null)
                        {
                            // Stored as text in the same yyyy-MM-dd form that the Birthday
                            // property parses, using the invariant format info.
                            users.Birthday = arg.SelectedDate.ToString("yyyy-MM-dd");
                            users = await SyvoTorViewModel.Execute(async (canceler) => await App.GetSyvoTorAccessor().PutUsers(users, true), true);
                            OnPropertyChanged("Birthday");
                        }
                    }
                    // As with gender, the subscription is removed after any result.
                    MessagingCenter.Unsubscribe<BirthdayPickerPopupViewModel, BirthdayPickerResult>(this, AppResources.BirthDay);
                });
            });

            WeightCommand = new Command(async () =>
            {
                string unit = isSI ? AppResources.KilogramUnit : AppResources.PoundUnit;
                // The current value, the limits and the unit shown all follow the configured
                // system, so the picker always works in display units.
                await ShowNumberPicker1Plus1PopupAsync(AppResources.WeightTaijyu, Weight, unit, weightMin, weightMax, async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        if (users != null)
                        {
                            var value = arg.Value;
                            if (!isSI)
                            {
                                // The pound value is converted back to kilograms before saving,
                                // e.g. 154.3 lb / 2.20462 ≈ 69.99, which rounds to 70.0 kg on the
                                // next line.
                                value = (float)(value / coefficientForlb);
                            }
                            users.WeightValue = (float)System.Math.Round(value, 1);
                            users = await SyvoTorViewModel.Execute(async (canceler) => await App.GetSyvoTorAccessor().PutUsers(users, true), true);
                            OnPropertyChanged("Weight");
                            OnPropertyChanged("WeightLastUpdated");
                        }
                    }
                });
            });

            FtpCommand = new Command(async () =>
            {
                // The current FTP is truncated to a whole watt so it can be matched against the
                // picker's value strings.
                int now = users != null ? (int)users.FtpValue : 0;

                // pickerList holds the plain value strings and rangeList the labelled rows shown
                // for 30 to 3000 watts. The preselected index is found by string match on the
                // current value.
                var (pickerList, rangeList) = NumberPickerListMaker.MakeRange(30M, 3000M, AppResources.WattUnit, "F0", "");
                await ShowPickerPopupAsync(AppResources.FTP, rangeList, pickerList.IndexOf(now.ToString()), async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        if (users != null)
                        {
                            // The chosen value string is parsed back to an int. If it does not
                            // parse, nothing is saved.
                            if (int.TryParse(pickerList[arg.SelectedIndex], out int ftp))
                            {
                                users.FtpValue = ftp;
                                users = await SyvoTorViewModel.Execute(async (canceler) => await App.GetSyvoTorAccessor().PutUsers(users, true), true);
                                OnPropertyChanged("Ftp");
                                OnPropertyChanged("FtpLastUpdated");
                            }
                        }
                    }
                });
            });
        }

        public bool IsLoggedIn => users != null;

        public string Nickname => users?.Nickname;

        public GENDER? Gender => users?.Gender;

        /// <summary>
        /// Null when logged out or when the stored text is not exactly yyyy-MM-dd.
        /// </summary>
        public DateTime? Birthday =>
            users != null && DateTime.TryParseExact(users.Birthday, "yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out DateTime date) ? date :
            new DateTime?();

        /// <summary>
        /// Kilograms are shown as-is for SI and converted otherwise, e.g. 70 kg → 154.3234 →
        /// "154.3".
        /// </summary>
        public string Weight => users != null ? (users.WeightValue * (isSI ? 1 : coefficientForlb)).ToString("F1") : "";
        /// <summary>
        /// Empty while logged out. Otherwise the unit label follows WeightUnit, which comes from
        /// the config rather than from the user record.
        /// </summary>
        public string WeightUnitText
        {
            get
            {
                if (users == null)
                {
                    return "";
                }

                var retStr = "";
                switch (WeightUnit)
                {
                    case WEIGHT_UNIT.KG:
                        retStr = AppResources.KilogramUnit;
                        break;
                    case WEIGHT_UNIT.POUND:
                        retStr = AppResources.PoundUnit;
                        break;
                }

                return retStr;
            }
        }

        public WEIGHT_UNIT WeightUnit => !isSI ? WEIGHT_UNIT.POUND : WEIGHT_UNIT.KG;

        /// <summary>
        /// The stored update time is turned into local clock time through DateTimeOffset. It is
        /// null while logged out.
        /// </summary>
        public DateTime? WeightLastUpdated => users != null ? new DateTimeOffset(users.WeightUpdate).LocalDateTime : new DateTime?();

        public string Ftp => users != null ? users.FtpValue.ToString() : "";

        /// <summary>
        /// A fixed watt label, shown only while logged in.
        /// </summary>
        public string FtpUnit => users != null ? "W" : "";

        public DateTime? FtpLastUpdated => users != null ? new DateTimeOffset(users.FtpUpdate).LocalDateTime : new DateTime?();

        public DATE_TYPE DateType => devConfig.DateType;

        public ICommand RefreshCommand { get; }

        public bool IsRefreshing { get; private set; }

        #region Nickname

        public ICommand UserNameCommand { get; }

        #endregion

        #region Gender

        public ICommand GenderCommand { get; }

        #endregion

        #region Birthday

        public ICommand BirthdayCommand { get; }

        #endregion

        #region Weight

        public ICommand WeightCommand { get; }

        #endregion

        public ICommand FtpCommand { get; }

        /// <summary>
        /// A second call made while one is still running returns at once. The IsRefreshing flag is
        /// raised so a pull-to-refresh indicator can bind to it.
        /// </summary>
        public async void Refresh()
        {
            if (IsRefreshing)
            {
                return;
            }
            try
            {
                IsRefreshing = true;
                OnPropertyChanged("IsRefreshing");

                // A failed fetch may leave this null. The comparisons below then treat the user as
                // logged out.
                var updateUsers = await SyvoTorViewModel.GetUsersAsync(true, true);

                List<string> propertyNames = new List<string>();

                // The old and new records are compared before users is replaced. Each differing
                // pair queues the names of the bound properties that depend on it.
                compare(users?.MeasurementUnit, updateUsers?.MeasurementUnit, "WeightUnit");
                compare(users?.MeasurementUnit, updateUsers?.MeasurementUnit, "WeightUnitText");

                compare(users?.TimeFormat, updateUsers?.TimeFormat, "DateType");
                compare(users?.Nickname, updateUsers?.Nickname, "Nickname");

                compare(users?.Gender, updateUsers?.Gender, "Gender");
                compare(users?.Birthday, updateUsers?.Birthday, "Birthday");

                compare(users?.WeightValue, updateUsers?.WeightValue, "Weight");
                compare(users?.WeightUpdate, updateUsers?.WeightUpdate, "WeightLastUpdated");

                compare(users?.FtpValue, updateUsers?.FtpValue, "Ftp");
                compare(users?.FtpValue, updateUsers?.FtpValue, "FtpUnit");
                compare(users?.FtpUpdate, updateUsers?.FtpUpdate, "FtpLastUpdated");

                // Logging in or out flips IsLoggedIn. From a null user, almost every other
                // comparison also differs, so most properties get raised.
                compare(IsLoggedIn, updateUsers != null, "IsLoggedIn");

                // The field is swapped before the notices are raised, so bindings that re-read a
                // property see the new values.
                users = updateUsers;

                propertyNames.ForEach(propertyName => OnPropertyChanged(propertyName));

                // Uses the type's default equality, so two nulls count as equal and produce no
                // notice.
                void compare<Type>(Type oldValue, Type newValue, string name)
                {
                    if (!EqualityComparer<Type>.Default.Equals(oldValue, newValue))
                    {
                        propertyNames.Add(name);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. The previous users object stays in place because the
                // swap never ran.
                Logger.LogException(ex);
            }
            finally
            {
                // Cleared in finally, so a failed refresh does not block later ones.
                IsRefreshing = false;
                OnPropertyChanged("IsRefreshing");
            }
        }
    }
}

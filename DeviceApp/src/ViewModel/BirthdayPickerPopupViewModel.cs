/*
 * Backs a date-picker popup whose two commands publish a BirthdayPickerResult through
 * MessagingCenter, with TitleText as the message name and a flag saying whether the user
 * confirmed. Each command then removes the popup held in Popup, which must be set before either
 * command runs. SelectedDate accepts only dates that give an age of 16 or more. An earlier date
 * turns BtnEnable off and leaves the previous date in place.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using DeviceApp.ViewModel.Types;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    class BirthdayPickerPopupViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned by the caller, and both commands close this page after sending their message.
        /// </summary>
        public PopupPage Popup;

        /// <summary>
        /// Popupのタイトル
        /// </summary>
        private string _titleText { set; get; }
        private DateTime _selectedDate { set; get; }
        private bool _btnEnable { set; get; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// キャンセルボタンタップ時の動作
        /// </summary>
        public ICommand CancelCommand { get; }
        /// <summary>
        /// 更新ボタンタップ時の動作
        /// </summary>
        public ICommand UpdateCommand { get; }
        public BirthdayPickerPopupViewModel()
        {
            CancelCommand = new Command(() =>
            {
                // Subscribers tell popups apart by TitleText. A cancel still carries the current
                // SelectedDate, with Update set to false.
                MessagingCenter.Send<BirthdayPickerPopupViewModel, BirthdayPickerResult>(this, TitleText, new BirthdayPickerResult
                {
                    Update = false,
                    SelectedDate = SelectedDate
                });
                PopupNavigation.Instance.RemovePageAsync(Popup);
            });
            UpdateCommand = new Command(() =>
            {
                MessagingCenter.Send<BirthdayPickerPopupViewModel, BirthdayPickerResult>(this, TitleText, new BirthdayPickerResult
                {
                    Update = true,
                    SelectedDate = SelectedDate
                });
                PopupNavigation.Instance.RemovePageAsync(Popup);
            });
        }
        public string TitleText
        {
            set
            {
                _titleText = value;
                this.OnPropertyChanged("TitleText");
            }
            get
            {
                return _titleText;
            }
        }
        public DateTime SelectedDate
        {
            set
            {
                //　現在の年齢16歳以上は、決定バタンを制御
                if(CurrentAge(value) < 16)
                {
                    BtnEnable = false;
                    return;
                }
                BtnEnable = true;
                _selectedDate = value;
                this.OnPropertyChanged("SelectedDate");
            }
            get
            {
                return _selectedDate;
            }
        }
        public bool BtnEnable
        {
            set
            {
                _btnEnable = value;
                this.OnPropertyChanged("BtnEnable");
            }
            get
            {
                return _btnEnable;
            }
        }

        /// <summary>
        /// プロパティ更新通知のイベントハンドラを実行
        /// </summary>
        /// <param name="name">更新したプロパティ名</param>
        protected void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private int CurrentAge(DateTime SelectedDate)
        {
            // Packs a date into a yyyymmdd integer, so the month and day fill the low four digits.
            int ToN8(DateTime dt)
            {
                return dt.Year * 10000 + dt.Month * 100 + dt.Day;
            }
            DateTime currentDate = DateTime.Now;
            int before = ToN8(SelectedDate);
            // Dividing the difference by 10000 gives completed years. A month-day of 0520 checked
            // on 0519 twenty years later gives 199999 / 10000 = 19. A future date gives zero or a
            // negative number, which is below 16.
            return (ToN8(currentDate) - before) / 10000;
        }
    }
}

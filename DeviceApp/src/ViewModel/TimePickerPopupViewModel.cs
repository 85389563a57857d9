/*
 * Backs a popup with hour, minute and second pickers whose selected indices are checked against
 * the inclusive seconds range from Min to Max. Each index setter re-runs CheckTime, which either
 * enables the update button or disables it and shows the range message. Cancel and Update both
 * publish a TimePickerPopupResult through MessagingCenter under the Message string, carrying the
 * current indices with Update false or true, then remove the page held in Popup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using DeviceApp.ViewModel.Types;

namespace DeviceApp.ViewModel
{
    public class TimePickerPopupViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// These backing members are public auto-properties; setting them directly skips
        /// notification and, for the indices, the range check.
        /// </summary>
        public string _titleText { get; set; }

        public string _message { get; set; }

        public IList<string> _hourPickerList { get; set; }

        public IList<string> _minPickerList { get; set; }

        public IList<string> _secPickerList { get; set; }

        public int _hourSelectedIndex { get; set; }

        public int _minSelectedIndex { get; set; }

        public int _secSelectedIndex { get; set; }

        private bool _btnEnable;

        private string _cautionText;

        public ICommand CancelCommand { get; }

        public ICommand UpdateCommand { get; }

        /// <summary>
        /// This public field is assigned from outside; the commands remove whatever page it holds
        /// when they run.
        /// </summary>
        public PopupPage Popup;

        public string TitleText
        {
            get { return this._titleText; }
            set
            {
                this._titleText = value;
                this.OnPropertyChanged("TitleText");
            }
        }

        public string Message
        {
            get { return this._message; }
            set
            {
                this._message = value;
                this.OnPropertyChanged("Message");
            }
        }

        public int HourSelectedIndex
        {
            get { return this._hourSelectedIndex; }
            set
            {
                this._hourSelectedIndex = value;
                this.CheckTime();
                this.OnPropertyChanged("HourSelectedIndex");
            }
        }

        public int MinSelectedIndex
        {
            get { return this._minSelectedIndex; }
            set
            {
                this._minSelectedIndex = value;
                this.CheckTime();
                this.OnPropertyChanged("MinSelectedIndex");
            }
        }

        public int SecSelectedIndex
        {
            get { return this._secSelectedIndex; }
            set
            {
                this._secSelectedIndex = value;
                this.CheckTime();
                this.OnPropertyChanged("SecSelectedIndex");
            }
        }

        public double Min { get; set; } = 0;
        public double Max { get; set; } = new TimeSpan(23, 23, 59).TotalSeconds;


        public IList<string> HourPickerList
        {
            get { return this._hourPickerList; }
            set
            {
                this._hourPickerList = value;
                this.OnPropertyChanged("HourPickerList");
            }
        }

        public IList<string> MinPickerList
        {
            get { return this._minPickerList; }
            set
            {
                this._minPickerList = value;
                this.OnPropertyChanged("MinPickerList");
            }
        }

        public IList<string> SecPickerList
        {
            get { return this._secPickerList; }
            set
            {
                this._secPickerList = value;
                this.OnPropertyChanged("SecPickerList");
            }
        }

        /// <summary>
        /// Message変更時に追加表示するテキスト
        /// </summary>
        public string CautionText
        {
            get { return this._cautionText; }
            set
            {
                this._cautionText = value;
                this.OnPropertyChanged("CautionText");
            }
        }

        /// <summary>
        /// Update Buttonの有効状態
        /// </summary>
        public bool BtnEnable
        {
            get { return this._btnEnable; }
            set
            {
                // Unlike the other setters here, this one notifies only on a real change.
                if (this._btnEnable != value)
                {
                    this._btnEnable = value;
                    this.OnPropertyChanged("BtnEnable");
                }
            }
        }

        /// <summary>
        /// 有効範囲外のエラーメッセージを返す
        /// </summary>
        private string ErrMsg
        {
            get
            {
                // TimeSpan.ToString gives hh:mm:ss, e.g. 5400 seconds gives "01:30:00"; past one
                // day it adds a day part, as in "1.02:00:00".
                var min = TimeSpan.FromSeconds(Min).ToString();
                var max = TimeSpan.FromSeconds(Max).ToString();
                return Resource.AppResources.RangeOfTheValidValues + Environment.NewLine + min + "～" + max;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TimePickerPopupViewModel(IList<string> hourPickerList, IList<string> minPickerList, IList<string> secPickerList, int hourSelectedIndex, int minSelectedIndex, int secSelectedIndex, double min, double max)
        {
            this.CancelCommand = new Command(() =>
            {
                // Subscribers receive this only if they subscribe with this sender type, this
                // result type and the same Message string. Cancel still reports the current
                // indices.
                MessagingCenter.Send<TimePickerPopupViewModel, TimePickerPopupResult>
                    (this, this.Message, new TimePickerPopupResult { Update = false, HourSelectedIndex = this.HourSelectedIndex, MinSelectedIndex = this.MinSelectedIndex, SecSelectedIndex = this.SecSelectedIndex });

                // The returned task is not awaited, so the command returns before the removal
                // completes.
                PopupNavigation.Instance.RemovePageAsync(this.Popup, true);
            });

            this.UpdateCommand = new Command(() =>
            {
                MessagingCenter.Send<TimePickerPopupViewModel, TimePickerPopupResult>
                    (this, this.Message, new TimePickerPopupResult { Update = true, HourSelectedIndex = this.HourSelectedIndex, MinSelectedIndex = this.MinSelectedIndex, SecSelectedIndex = this.SecSelectedIndex });

                PopupNavigation.Instance.RemovePageAsync(this.Popup, true);
            });

            // Min and Max are set before the indices because every index setter calls CheckTime,
            // which reads them. Each setter checks a partly set time (after the hour alone,
            // minutes and seconds are still 0), so the state after SecSelectedIndex is the one
            // that reflects all three.
            Min = min;
            Max = max;

            this.HourPickerList = hourPickerList;
            this.MinPickerList = minPickerList;
            this.SecPickerList = secPickerList;
            this.HourSelectedIndex = hourSelectedIndex;
            this.MinSelectedIndex = minSelectedIndex;
            this.SecSelectedIndex = secSelectedIndex;
        }

        /// <summary>
        /// Updateボタン押下可能
        /// </summary>
        private void SetUpdateEnable()
        {
            // Two lines holding a single space, the same line count as ErrMsg, rather than an
            // empty string.
            this.CautionText = " " + Environment.NewLine + " ";
            this.BtnEnable = true;
        }

        /// <summary>
        /// Updateボタン押下不可
        /// </summary>
        private void SetUpdateDisable(string message = "")
        {
            this.CautionText = message;
            this.BtnEnable = false;
        }

        /// <summary>
        /// Pickerで選択したタイムが有効じゃない場合はボタンを無効化する
        /// </summary>
        private void CheckTime()
        {
            // The indices are used directly as hours, minutes and seconds, e.g. 1, 30 and 0 give
            // 5400 seconds. Values equal to Min or Max are accepted.
            var time = new TimeSpan(this._hourSelectedIndex, this._minSelectedIndex, this._secSelectedIndex).TotalSeconds;
            if (time > Max || time < Min)
                SetUpdateDisable(ErrMsg);
            else
                SetUpdateEnable();
        }


    }
}

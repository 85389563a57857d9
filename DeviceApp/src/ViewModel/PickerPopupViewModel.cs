/*
 * Backs a popup that lets the user choose one entry from a list of strings and reports the choice
 * through MessagingCenter, using the Message property as the message key. Both commands send a
 * result carrying the current SelectedIndex and then close the Popup page. They differ only in the
 * Update flag, which is false for Cancel and true for Update.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Input;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    public class PickerPopupViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The caller must set Popup and Message before either command runs.
        /// </summary>
        public PopupPage Popup;

        /// <summary>
        /// The backing values are public auto-properties, so writing them directly bypasses
        /// PropertyChanged. The wrapping properties below raise it on every set, with no equality
        /// check.
        /// </summary>
        public string _titleText { get; set; }

        public string _message { get; set; }

        public IList<string> _pickerList { get; set; }

        public int _selectedIndex { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand CancelCommand { get; }

        public ICommand UpdateCommand { get; }

        public PickerPopupViewModel()
        {
            // Cancel still reports the current SelectedIndex, so a subscriber must check Update to
            // tell a cancel from a confirmation.
            this.CancelCommand = new Command(() =>
            {
                // キャンセルされたことを通知する
                MessagingCenter.Send(this, this.Message, new ViewModel.Types.PickerPopupResult()
                {
                    Update = false,
                    SelectedIndex = this.SelectedIndex
                });

                // ポップアップページを閉じる
                PopupNavigation.Instance.RemovePageAsync(this.Popup, true);
            });

            this.UpdateCommand = new Command(() =>
            {
                // 値を通知する
                MessagingCenter.Send(this, this.Message, new ViewModel.Types.PickerPopupResult()
                {
                    Update = true,
                    SelectedIndex = this.SelectedIndex
                });

                // ポップアップページを閉じる
                PopupNavigation.Instance.RemovePageAsync(this.Popup, true);
            });
        }

        public string TitleText
        {
            set
            {
                this._titleText = value;
                this.OnPropertyChanged("TitleText");
            }
            get
            {
                return this._titleText;
            }
        }

        /// <summary>
        /// Message is both a bound property and the MessagingCenter key. Subscribers must use the
        /// same string, with this view model as sender type.
        /// </summary>
        public string Message
        {
            set
            {
                this._message = value;
                this.OnPropertyChanged("Message");
            }
            get
            {
                return this._message;
            }
        }

        public IList<string> PickerList
        {
            set
            {
                this._pickerList = value;
                this.OnPropertyChanged("PickerList");
            }
            get
            {
                return this._pickerList;
            }
        }

        public int SelectedIndex
        {
            set
            {
                this._selectedIndex = value;
                this.OnPropertyChanged("SelectedIndex");
            }
            get
            {
                return this._selectedIndex;
            }
        }

        protected void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

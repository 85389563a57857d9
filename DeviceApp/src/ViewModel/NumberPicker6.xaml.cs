/*
 * Backs a popup that edits a whole number of up to six digits, using six digit pickers that all
 * bind to one shared list of the strings 0 to 9. The constructor parses the incoming text, clamps
 * it into Min..Max, pads it to six digits and assigns them to the digit properties in order. Every
 * digit setter passes through ProcessNumber, which rebuilds the six-digit number from the incoming
 * digit and the other five current ones, then sets BtnEnable and CautionText by whether it lies
 * within Min..Max. Update sends the six digits through MessagingCenter under the SendMessage key
 * and closes the Popup page. Cancel sends a result built with no arguments and closes it too. The
 * caller must assign Popup and SendMessage first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using DeviceApp.Resource;
using DeviceApp.View.Popup;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// 6桁の数値入力用のピッカのビューモデル
    /// </summary>
    public class NumberPicker6ViewModel : INotifyPropertyChanged
    {
        #region メンバ変数

        // NumberPlace1ListにバインドされるList
        private IList<string> _NumberPlace1List;

        // NumberPlace2ListにバインドされるList
        private IList<string> _NumberPlace2List;

        // NumberPlace3ListにバインドされるList
        private IList<string> _NumberPlace3List;

        // NumberPlace4ListにバインドされるList
        private IList<string> _NumberPlace4List;

        // NumberPlace5ListにバインドされるList
        private IList<string> _NumberPlace5List;

        // NumberPlace6ListにバインドされるList
        private IList<string> _NumberPlace6List;

        /// <summary>
        /// Picker1のID
        /// </summary>
        public int _NumberPlace1Value;

        /// <summary>
        /// Picker2のID
        /// </summary>
        public int _NumberPlace2Value;
        /// <summary>
        /// Picker3のID
        /// </summary>
        public int _NumberPlace3Value;
        /// <summary>
        /// Picker4のID
        /// </summary>
        public int _NumberPlace4Value;
        /// <summary>
        /// Picker5のID
        /// </summary>
        public int _NumberPlace5Value;
        /// <summary>
        /// Picker6のID
        /// </summary>
        public int _NumberPlace6Value;

        // ポップアップのタイトル
        private string _PopTitle;

        // ポップアップの単位
        private string _PopUnit;

        // 更新ボタンの有効・無効
        private bool _btnEnable;

        // 入力値の検証がNGの場合にメッセージを表示するためのSource
        private string _cautionText;

        /// <summary>
        /// 呼び出し元のレイアウト
        /// </summary>
        public PopupPage Popup;

        #endregion

        #region プロパティ

        /// <summary>
        /// キャンセルボタンを押した際に呼ばれるコマンド
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// 更新ボタンを押した際に呼ばれるコマンド
        /// </summary>
        public ICommand UpdateCommand { get; }

        /// <summary>
        /// ポップアップのタイトル
        /// </summary>
        public string PopTitle
        {
            get
            {
                return this._PopTitle;
            }
            set
            {
                // Notifies only when the title actually changes.
                if (this._PopTitle != value)
                {
                    this._PopTitle = value;
                    this.OnPropertyChanged("PopTitle");
                }
            }
        }

        /// <summary>
        /// ポップアップの単位
        /// </summary>
        public string PopUnit
        {
            get
            {
                return this._PopUnit;
            }
            set
            {
                if (this._PopUnit != value)
                {
                    this._PopUnit = value;
                    this.OnPropertyChanged("PopUnit");
                    // PopUnitIsVisible is computed from PopUnit and has no setter of its own, so
                    // its change must be raised here for a bound view to update.
                    this.OnPropertyChanged("PopUnitIsVisible");
                }
            }
        }

        /// <summary>
        /// 単位を表示するかどうか
        /// </summary>
        public bool PopUnitIsVisible
        {
            // True for any non-empty unit, while null or empty hides it.
            get { return !string.IsNullOrEmpty(this.PopUnit); }
        }

        /// <summary>
        /// Picker1の値
        /// </summary>
        public int NumberPlace1Value
        {
            get
            {
                return _NumberPlace1Value;
            }
            set
            {
                // ProcessNumber gives back value as-is in both range outcomes, so the digit is
                // stored even when the number leaves Min..Max. Only the button and caution show
                // the result. PropertyChanged is raised on every set.
                _NumberPlace1Value = ProcessNumber(value, _NumberPlace1Value, "NumberPlace1Value");
                OnPropertyChanged("NumberPlace1Value");
            }
        }

        /// <summary>
        /// Picker2の値
        /// </summary>
        public int NumberPlace2Value
        {
            get
            {
                return _NumberPlace2Value;
            }
            set
            {
                _NumberPlace2Value = ProcessNumber(value, _NumberPlace2Value, "NumberPlace2Value");
                // The position string must match this property's name, because ProcessNumber uses
                // it to pick the place value; here that is the ten-thousands place.
                OnPropertyChanged("NumberPlace2Value");
            }
        }


        /// <summary>
        /// Picker3の値
        /// </summary>
        public int NumberPlace3Value
        {
            get
            {
                return _NumberPlace3Value;
            }
            set
            {
                _NumberPlace3Value = ProcessNumber(value, _NumberPlace3Value, "NumberPlace3Value");
                OnPropertyChanged("NumberPlace3Value");
            }
        }


        /// <summary>
        /// Picker4の値
        /// </summary>
        public int NumberPlace4Value
        {
            get
            {
                return _NumberPlace4Value;
            }
            set
            {
                _NumberPlace4Value = ProcessNumber(value, _NumberPlace4Value, "NumberPlace4Value");
                OnPropertyChanged("NumberPlace4Value");
            }
        }

        /// <summary>
        /// Picker5の値
        /// </summary>
        public int NumberPlace5Value
        {
            get
            {
                return _NumberPlace5Value;
            }
            set
            {
                _NumberPlace5Value = ProcessNumber(value, _NumberPlace5Value, "NumberPlace5Value");
                OnPropertyChanged("NumberPlace5Value");
            }
        }

        /// <summary>
        /// Picker6の値
        /// </summary>
        public int NumberPlace6Value
        {
            get
            {
                return _NumberPlace6Value;
            }
            set
            {
                // The ones place, where the digit is added unweighted.
                _NumberPlace6Value = ProcessNumber(value, _NumberPlace6Value, "NumberPlace6Value");
                OnPropertyChanged("NumberPlace6Value");
            }
        }

        /// <summary>
        /// Picker1に表示する文字のList
        /// </summary>
        public IList<string> NumberPlace1List
        {
            get
            {
                return this._NumberPlace1List;
            }
            set
            {
                // No equality check, so every assignment notifies. The constructor gives all six
                // pickers the same list instance.
                this._NumberPlace1List = value;
                this.OnPropertyChanged("NumberPlace1List");
            }
        }

        /// <summary>
        /// Picker2に表示する文字のList
        /// </summary>
        public IList<string> NumberPlace2List
        {
            get
            {
                return this._NumberPlace2List;
            }
            set
            {
                this._NumberPlace2List = value;
                this.OnPropertyChanged("NumberPlace2List");
            }
        }


        /// <summary>
        /// Picker3に表示する文字のList
        /// </summary>
        public IList<string> NumberPlace3List
        {
            get
            {
                return this._NumberPlace3List;
            }
            set
            {
                this._NumberPlace3List = value;
                this.OnPropertyChanged("NumberPlace3List");
            }
        }


        /// <summary>
        /// Picker4に表示する文字のList
        /// </summary>
        public IList<string> NumberPlace4List
        {
            get
            {
                return this._NumberPlace4List;
            }
            set
            {
                this._NumberPlace4List = value;
                this.OnPropertyChanged("NumberPlace4List");
            }
        }

        /// <summary>
        /// Picker5に表示する文字のList
        /// </summary>
        public IList<string> NumberPlace5List
        {
            get
            {
                return this._NumberPlace5List;
            }
            set
            {
                this._NumberPlace5List = value;
                this.OnPropertyChanged("NumberPlace5List");
            }
        }

        /// <summary>
        /// Picker6に表示する文字のList
        /// </summary>
        public IList<string> NumberPlace6List
        {
            get
            {
                return this._NumberPlace6List;
            }
            set
            {
                this._NumberPlace6List = value;
                this.OnPropertyChanged("NumberPlace6List");
            }
        }

        /// <summary>
        /// 警告文
        /// </summary>
        public string CautionText
        {
            get
            {
                return this._cautionText;
            }
            set
            {
                // Notifies on every set, even for an identical string.
                this._cautionText = value;
                this.OnPropertyChanged("CautionText");
            }
        }

        /// <summary>
        /// 更新ボタンの有効・無効
        /// </summary>
        public bool BtnEnable
        {
            get
            {
                return this._btnEnable;
            }
            set
            {
                // The guard keeps the per-digit enable and disable calls from ProcessNumber from
                // raising duplicate notifications.
                if (this._btnEnable != value)
                {
                    this._btnEnable = value;
                    this.OnPropertyChanged("BtnEnable");
                }
            }
        }
        #endregion
        /// <summary>
        /// 各ピッカの数値が最大値を上回っていないかどうかのチェック
        /// </summary>
        /// <param name="value">変更される値</param>
        /// <param name="old">古い値</param>
        /// <param name="position">各ピッカを指定するID</param>
        /// <returns>最大値を上回っていないかどうかをチェックする前の値</returns>
        public int ProcessNumber(int value, int old, string position)
        {
            // 各ピッカから、変更の可能性のある値についての最大値のチェック
            Int32 composedValue = 0;
            // Only the term named by position takes the incoming value, and the rest read the
            // current digits, so the check covers the number this set will produce. Example:
            // digits 0,0,1,2,3,4 (1234) with the fourth place set to 9 compose 0 + 0 + 1000 + 900
            // + 30 + 4 = 1934.
            switch (position)
            {
                case "NumberPlace1Value":
                    // Six digits of at most 9 compose at most 999999, which fits in Int32.
                    composedValue = (value * 100000) + (NumberPlace2Value * 10000) + (NumberPlace3Value * 1000) + (NumberPlace4Value * 100) + (NumberPlace5Value * 10) + NumberPlace6Value;
                    break;
                case "NumberPlace2Value":
                    composedValue = (NumberPlace1Value * 100000) + (value * 10000) + (NumberPlace3Value * 1000) + (NumberPlace4Value * 100) + (NumberPlace5Value * 10) + NumberPlace6Value;
                    break;
                case "NumberPlace3Value":
                    composedValue = (NumberPlace1Value * 100000) + (NumberPlace2Value * 10000) + (value * 1000) + (NumberPlace4Value * 100) + (NumberPlace5Value * 10) + NumberPlace6Value;
                    break;
                case "NumberPlace4Value":
                    composedValue = (NumberPlace1Value * 100000) + (NumberPlace2Value * 10000) + (NumberPlace3Value * 1000) + (value * 100) + (NumberPlace5Value * 10) + NumberPlace6Value;
                    break;
                case "NumberPlace5Value":
                    composedValue = (NumberPlace1Value * 100000) + (NumberPlace2Value * 10000) + (NumberPlace3Value * 1000) + (NumberPlace4Value * 100) + (value * 10) + NumberPlace6Value;
                    break;
                case "NumberPlace6Value":
                    composedValue = (NumberPlace1Value * 100000) + (NumberPlace2Value * 10000) + (NumberPlace3Value * 1000) + (NumberPlace4Value * 100) + (NumberPlace5Value * 10) + value;
                    break;

                default:
                    // Any position other than the six setter names throws NotSupportedException.
                    throw new NotSupportedException();
            }
            // composedValue is Int32 while Max and Min are uint, so C# compares them as long
            // values, and both bounds are inclusive. With Max 5000, setting the third digit of
            // 001234 to 9 composes 9234 and disables Update.
            if (composedValue > Max || composedValue < Min)
            {
                this.SetUpdateDisable(this.ErrMsg);
                return value;
            }
            // An in-range result clears the caution and enables Update, so the button tracks the
            // latest digit set.
            this.SetUpdateEnable();
            return value;
        }

        /// <summary>
        /// 最大値
        /// </summary>
        public uint Max { get; set; } = 99;

        /// <summary>
        /// 最小値
        /// </summary>
        public uint Min { get; set; }

        /// <summary>
        /// 入力値の制限オーバー時に表示するエラーメッセージ
        /// </summary>
        private string ErrMsg
        {
            get
            {
                // Builds the localized range label, a line break, then Min～Max. For example, Min 0
                // and Max 5000 give the label, a newline and 0～5000.
                return string.Format("{0}{1}{2}～{3}",
                   AppResources.RangeOfTheValidValues,
                   Environment.NewLine,
                   this.Min,
                   this.Max);
            }
        }

        /// <summary>
        /// メッセージング処理の送信キー
        /// </summary>
        public string SendMessage { get; set; }

        /// <summary>
        /// プロパティ変更イベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberPicker6ViewModel(string value, int min, int max)
        {
            // Sent with this view model as sender and SendMessage as key, so a subscriber must use
            // this sender type, the same key and the result type to receive it.
            this.CancelCommand = new Command(() =>
            {
                // キャンセルされたことを通知する
                MessagingCenter.Send(this, this.SendMessage, new NumberPicker6.NumberPicker6Result());

                // ポップアップページを閉じる
                PopupNavigation.Instance.RemovePageAsync(this.Popup, true);
            });

            // The Command has no CanExecute predicate and sends the six current digits whenever
            // invoked. The range check reaches the view only through BtnEnable.
            this.UpdateCommand = new Command(() =>
            {
                // 値を通知する
                MessagingCenter.Send(this, this.SendMessage, new NumberPicker6.NumberPicker6Result(NumberPlace1Value, NumberPlace2Value, NumberPlace3Value, NumberPlace4Value, NumberPlace5Value, NumberPlace6Value));

                // ポップアップページを閉じる
                PopupNavigation.Instance.RemovePageAsync(this.Popup, true);
            });

            // The int bounds are cast to uint and stored before any digit is set, because every
            // digit setter reads them through ProcessNumber.
            Max = (uint)max;
            Min = (uint)min;

            // A single list of the strings 0 to 9 backs all six pickers, since the same instance
            // is assigned to each.
            List<string> src = new List<string>();
            for (int i = 0; i < 10; i++)
            {
                src.Add(i.ToString());
            }
         
            NumberPlace1List = src;
            NumberPlace2List = src;
            NumberPlace3List = src;
            NumberPlace4List = src;
            NumberPlace5List = src;
            NumberPlace6List = src;

            // int.Parse needs whole-number text, so a decimal point or non-numeric text throws.
            int intValue = int.Parse(value);
            // intValue is compared with the uint bounds as long values. Example: with Min 10 and
            // Max 5000, an input of 3 becomes 10 and an input of 7000 becomes 5000.
            if (intValue < Min)
            {
                intValue = min;
            }
            else if (Max < intValue)
            {
                intValue = max;
            }
            // D6 zero-pads to six digits, so 42 becomes 000042, giving one character per picker
            // from the highest place down to the ones place.
            var stringValue = String.Format("{0:D6}", intValue);
            // Digits are assigned from the highest place while the lower ones are still 0. With
            // Min 100 and padded text 000150, the first three sets compose 0 and disable Update,
            // the fourth composes 100 and enables it, and the last two keep 150 enabled.
            NumberPlace1Value = int.Parse(stringValue[0].ToString());
            NumberPlace2Value = int.Parse(stringValue[1].ToString());
            NumberPlace3Value = int.Parse(stringValue[2].ToString());
            NumberPlace4Value = int.Parse(stringValue[3].ToString());
            NumberPlace5Value = int.Parse(stringValue[4].ToString());
            NumberPlace6Value = int.Parse(stringValue[5].ToString());
        }

        /// <summary>
        /// プロパティ値の変更を通知
        /// </summary>
        /// <param name="name">プロパティ名</param>
        protected void OnPropertyChanged(string name)
        {
            // The null-conditional call skips notification when nothing has subscribed.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// 各ピッカ値の最大値が最大値を下回っている場合、更新ボタンを有効にする。
        /// </summary>
        private void SetUpdateEnable()
        {
            // The blank caution keeps the two-line form of ErrMsg: a space, a line break and a
            // space.
            this.CautionText = " " + Environment.NewLine + " ";
            this.BtnEnable = true;
        }

        /// <summary>
        /// 各ピッカ値の最大値が最大値を上回っている場合、更新ボタンを無効にする
        /// </summary>
        /// <param name="message">表示するエラーメッセージ</param>
        private void SetUpdateDisable(string message = "")
        {
            // ProcessNumber passes ErrMsg here. The default empty message would disable Update
            // without any caution text.
            this.CautionText = message;
            this.BtnEnable = false;
        }
    }
}

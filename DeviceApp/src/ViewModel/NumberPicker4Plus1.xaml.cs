/*
 * Backs a popup that edits a number with four integer digits and one decimal digit, using five
 * digit pickers that all bind to one shared list of the strings 0 to 9. The constructor clamps the
 * incoming text value into Min..Max and splits it into the five digit properties. Each digit
 * setter passes through ProcessNumber, which rebuilds the whole number from the new digit and the
 * other four current digits, then sets BtnEnable and CautionText from a range check. Update sends
 * the five digits through MessagingCenter under the SendMessage key and closes the Popup page.
 * Cancel sends a result built with no arguments and also closes the page. The caller must set
 * Popup and SendMessage before either command runs.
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
    /// 4桁+小数点1桁指定の少数値入力用の数値ピッカのビューモデル
    /// </summary>
    public class NumberPicker4Plus1ViewModel : INotifyPropertyChanged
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
        /// 小数点１桁目のID
        /// </summary>
        public int _NumberPlace5Value;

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
                // Raises PropertyChanged only when the title really changes, so assigning the same
                // string again notifies nothing.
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
                    // PopUnitIsVisible has no setter and is derived from PopUnit, so its change is
                    // announced here; otherwise a bound view would keep the old visibility.
                    this.OnPropertyChanged("PopUnitIsVisible");
                }
            }
        }

        /// <summary>
        /// 単位を表示するかどうか
        /// </summary>
        public bool PopUnitIsVisible
        {
            // True for any non-empty unit, while null or empty hides the unit.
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
                // ProcessNumber returns value unchanged whether or not the composed number is in
                // range, so the digit is stored either way and only BtnEnable and CautionText
                // reflect the check. The notification fires on every set, even when the digit is
                // the same.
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
                // Each setter passes its own property name as the position, which tells
                // ProcessNumber the place value the incoming digit takes.
                _NumberPlace2Value = ProcessNumber(value, _NumberPlace2Value, "NumberPlace2Value");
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
        /// 小数点1桁目の値
        /// </summary>
        public int NumberPlace5Value
        {
            get
            {
                return _NumberPlace5Value;
            }
            set
            {
                // This digit is the tenths place, so a 5 adds 0.5 to the composed number.
                _NumberPlace5Value = ProcessNumber(value, _NumberPlace5Value, "NumberPlace5Value");
                OnPropertyChanged("NumberPlace5Value");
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
                // Notifies on every assignment with no equality check. The constructor assigns the
                // same list instance here and to the other four pickers.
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
        /// 小数点１桁目に表示する文字のList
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
                // Notifies on every set even when the text is unchanged, unlike BtnEnable.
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
                // The change guard means repeated enable or disable calls from ProcessNumber, one
                // per digit set, raise no extra notifications.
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
            float composedValue = 0;
            // The position string picks which term takes the incoming value, and the other terms
            // read the current properties, so the check sees the number as it will be after this
            // set. Example: with digits 1,2,3,4,5 (1234.5), setting the third digit to 9 gives
            // 1000 + 200 + 90 + 4 + 0.5 = 1294.5.
            switch (position)
            {
                case "NumberPlace1Value":
                    // The float cast makes the tenths division fractional. Integer division would
                    // turn every digit 0 to 9 into 0.
                    composedValue = (value * 1000) + (NumberPlace2Value * 100) + (NumberPlace3Value * 10) + NumberPlace4Value + ((float)NumberPlace5Value / 10);
                    break;
                case "NumberPlace2Value":
                    composedValue = (NumberPlace1Value * 1000) + (value * 100) + (NumberPlace3Value * 10) + NumberPlace4Value + ((float)NumberPlace5Value / 10);
                    break;
                case "NumberPlace3Value":
                    composedValue = (NumberPlace1Value * 1000) + (NumberPlace2Value * 100) + (value * 10) + NumberPlace4Value + ((float)NumberPlace5Value / 10);
                    break;
                case "NumberPlace4Value":
                    composedValue = (NumberPlace1Value * 1000) + (NumberPlace2Value * 100) + (NumberPlace3Value * 10) + value + ((float)NumberPlace5Value / 10);
                    break;
                case "NumberPlace5Value":
                    composedValue = (NumberPlace1Value * 1000) + (NumberPlace2Value * 100) + (NumberPlace3Value * 10) + NumberPlace4Value + ((float)value / 10);
                    break;
                default:
                    // Only the five setter names are accepted, and any other position string
                    // throws NotSupportedException.
                    throw new NotSupportedException();
            }
            // Both bounds are inclusive, so a composed value equal to Min or Max passes. With Min
            // 0 and Max 100.0, composing 0100.1 fails and shows ErrMsg.
            if (composedValue > Max || composedValue < Min)
            {
                this.SetUpdateDisable(this.ErrMsg);
                return value;
            }
            // Each in-range set clears the caution and re-enables Update, so the button state
            // follows the most recent digit change.
            this.SetUpdateEnable();
            return value;
        }

        /// <summary>
        /// 最大値
        /// </summary>
        public float Max { get; set; } = 9999.9f;

        /// <summary>
        /// 最小値
        /// </summary>
        public float Min { get; set; }

        /// <summary>
        /// 入力値の制限オーバー時に表示するエラーメッセージ
        /// </summary>
        private string ErrMsg
        {
            get
            {
                // Builds the caution from the localized range label, a line break, then Min～Max.
                // For example, Min 0 and Max 9999.9 give the label, a newline and 0～9999.9.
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
        public NumberPicker4Plus1ViewModel(string value, float min, float max)
        {
            // The result is sent with this view model as sender and SendMessage as key, so
            // subscribers must listen with this sender type, the same key and the result type.
            this.CancelCommand = new Command(() =>
            {
                // キャンセルされたことを通知する
                MessagingCenter.Send(this, this.SendMessage, new NumberPicker4Plus1.NumberPicker4Plus1Result());

                // ポップアップページを閉じる
                PopupNavigation.Instance.RemovePageAsync(this.Popup, true);
            });

            // The Command has no CanExecute predicate and runs whenever invoked, sending the five
            // digits as they stand. The range check reaches the view only through BtnEnable.
            this.UpdateCommand = new Command(() =>
            {
                // 値を通知する
                MessagingCenter.Send(this, this.SendMessage, new NumberPicker4Plus1.NumberPicker4Plus1Result(NumberPlace1Value, NumberPlace2Value, NumberPlace3Value, NumberPlace4Value, NumberPlace5Value));

                // ポップアップページを閉じる
                PopupNavigation.Instance.RemovePageAsync(this.Popup, true);
            });
            
            // Bounds are set before any digit, because each digit setter calls ProcessNumber,
            // which reads Min and Max.
            Max = max;
            Min = min;

            // One list holding the strings 0 to 9 serves every picker. The same instance goes to
            // all five, so a change to it would show in all of them.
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

            // value must be numeric text, since float.Parse throws otherwise.
            float floatValue = float.Parse(value);
            // Clamps into Min..Max. Example: with Min 0 and Max 500, an input of 750 becomes 500.
            if (floatValue < Min)
            {
                floatValue = min;
            }
            else if (Max < floatValue)
            {
                floatValue = max;
            }
            // The 0000.0 format pads to four integer digits and rounds to one decimal, so 12.34
            // becomes 0012.3. Indexes 0 to 3 hold the integer digits and index 5 holds the tenths
            // digit.
            var stringValue = String.Format("{0:0000.0}", floatValue);
            // Digits are set in order while the later ones are still 0, so early checks can fail;
            // with Min 1000, setting only the first digit composes 0. The last setter sees the
            // whole number and decides the final button state.
            NumberPlace1Value = int.Parse(stringValue[0].ToString());
            NumberPlace2Value = int.Parse(stringValue[1].ToString());
            NumberPlace3Value = int.Parse(stringValue[2].ToString());
            NumberPlace4Value = int.Parse(stringValue[3].ToString());
            NumberPlace5Value = int.Parse(stringValue[5].ToString()); //[4]は小数点より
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
            // The blank caution has the same two-line form as ErrMsg: a space, a line break and a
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
            // Called by ProcessNumber with ErrMsg. The default empty message would clear the
            // caution while still disabling Update.
            this.CautionText = message;
            this.BtnEnable = false;
        }
    }
}

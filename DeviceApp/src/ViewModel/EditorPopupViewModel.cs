/*
 * Backs a popup that edits either free text or a number. Every assignment to EditText goes through
 * ProcessEditText, which checks, reverts or trims the input and switches the OK button and caution
 * text through SetUpdateEnable and SetUpdateDisable. Both commands broadcast an EditorPopupResult
 * through MessagingCenter, using Message as the message name, and then start removing Popup.
 * Message and Popup must therefore be set, and IsTextEditor, MinLength and MaxLength configured,
 * before text is entered or a button is pressed.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using DeviceApp.ViewModel.Types;
using DeviceApp.View;
namespace DeviceApp.ViewModel
{
    public class EditorPopupViewModel : NotifyPropertyChangedBase
    {
        private String _editText;
        private String _titleText;
        private String _message;
        private String _unitText;
        private String _cautionText;
        private bool _btnEnable;
        private bool isTextEditor;
        private decimal _maxLength;
        private decimal _minLength;
        private string _errorMsg;

        /// <summary>
        /// This is the page that both commands close, so it must be assigned before either command
        /// runs.
        /// </summary>
        public PopupPage Popup;

        /// <summary>
        /// キャンセルボタン押下時のイベント
        /// </summary>
        /// <value>The cancel command.</value>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// OKボタン押下時のイベント
        /// </summary>
        /// <value>The update command.</value>
        public ICommand UpdateCommand { get; }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isText">文字列かどうか</param>
        public EditorPopupViewModel(Boolean isText)
        {
            IsTextEditor = isText;
            // キャンセルボタン押下時の処理登録
            CancelCommand = new Command(() =>
            {
                // Cancel still reports the current EditText, so subscribers must check Update
                // rather than the text to tell the two buttons apart.
                MessagingCenter.Send(this, Message, new EditorPopupResult { Update = false, EditText = EditText });
                // The removal is not awaited; the result message has already been sent by this
                // point.
                PopupNavigation.Instance.RemovePageAsync(Popup, true);
            });

            // OKボタン押下時の処理登録
            UpdateCommand = new Command(() =>
            {
                MessagingCenter.Send(this, Message, new EditorPopupResult { Update = true, EditText = EditText });
                PopupNavigation.Instance.RemovePageAsync(Popup, true);
            });
        }
        /// <summary>
        ///　コンストラクター
        /// </summary>
        public EditorPopupViewModel()
        : this(false)
        {

        }

        /// <summary>
        /// 不要な入力値フィルターを有効にするかどうか
        /// </summary>
        /// <value><c>true</c> 不要入力値フィルターを行う。 <c>false</c> 不要入力値フィルターを行わない。</value>
        public Boolean UnnecessaryInputFilter { get; set; }

        /// <summary>
        /// 編集テキストの入力値の適正チェックを行い、正しいときは編集テキストを返し、異常な場合はoldTextを返す
        /// </summary>
        /// <returns>編集テキスト or oldText</returns>
        /// <param name="text">更新のテキスト</param>
        /// <param name="oldText">変更前のテキスト</param>
        private String ProcessEditText(String text, String oldText)
        {
            // Blank or whitespace input is stored as an empty string. The button is disabled only
            // when a minimum is set or the editor is numeric; a text editor with MinLength 0 keeps
            // its previous button state.
            if(string.IsNullOrWhiteSpace(text)) {
                if (this.MinLength > 0 || !this.IsTextEditor)
                {
                    SetUpdateDisable("");
                }
                return String.Empty;
            }

            var isOk = true;
            var errorMsg = String.Empty;
            var newText = text;

            if (IsTextEditor)   // text
            {
                // Text that fails the check is replaced by the previous value rather than
                // rejected. The button stays enabled because isOk is never cleared in text mode,
                // and MinLength is not compared against the length here.
                if (!ValidationChecker.IsValidText(newText, UnnecessaryInputFilter))
                {
                    newText = oldText ?? String.Empty;
                }
                // This also applies to reverted text: with MaxLength 10, a 12-character entry
                // keeps its first 10 characters. MaxLength starts at 0, so it must be set first or
                // every non-blank text is cut to empty.
                if (newText.Length > MaxLength)
                {
                    newText = newText.Substring(0, (int)MaxLength);
                }
            }
            else
            {   // The number

                var format = "F1";   // decimal
                // Numeric input is kept as typed even when it is out of range; only the button
                // state and caution text show the result.
                isOk = ValidationChecker.IsRange(text, format, this.MinLength, this.MaxLength);
                if (!isOk) {
                    errorMsg = ErrorMsg;
                }
            }

            // Runs in both modes, so the caution text is cleared whenever the input is accepted.
            if (isOk)
            {
                SetUpdateEnable();
            }
            else
            {
                SetUpdateDisable(errorMsg);
            }

            return newText;
        }
        /// <summary>
        /// 編集テキスト
        /// </summary>
        /// <value>The edit text.</value>
        public String EditText
        {
            get
            {
                return _editText;
            }
            set
            {
                if (_editText != value)
                {
                   // The stored value may differ from value after reverting or trimming; raising
                   // the change event anyway lets a bound entry redisplay the corrected text.
                   this._editText = ProcessEditText(value, _editText);
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// ボタンの有効化切替
        /// </summary>
        /// <value><c>true</c>ボタン有効化 ; <c>false</c>ボタン無効化</value>
        public bool BtnEnable
        {
            get
            {
                return _btnEnable;
            }
            set
            {
                if (_btnEnable != value)
                {
                    _btnEnable = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        ///　テキストの最大値
        /// </summary>
        /// <value>The max length.</value>
        public decimal MaxLength
        {
            get
            {
                return _maxLength;
            }
            set
            {
                // Changing a limit does not re-run the check on the current EditText; only the
                // next edit uses the new limit.
                if (_maxLength != value)
                {
                    _maxLength = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// テキストの最小値
        /// </summary>
        /// <value>The minimum length.</value>
        public decimal MinLength
        {
            get
            {
                return _minLength;
            }
            set
            {
                if (_minLength != value)
                {
                    _minLength = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the title text.
        /// </summary>
        /// <value>The title text.</value>
        public String TitleText
        {
            get
            {
                return _titleText;
            }
            set
            {
                _titleText = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// ポップアップメッセージ
        /// </summary>
        /// <value>The message.</value>
        public String Message
        {
            get
            {
                return _message;
            }
            set
            {
                // Both commands also use this as the MessagingCenter message name, so a subscriber
                // must listen for this exact string.
                _message = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>The unit.</value>
        public String UnitText
        {
            get
            {
                return _unitText;
            }
            set
            {
                _unitText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 編集テキスト数字か文字かの判別
        /// </summary>
        /// <value><c>true</c>が文字編集 <c>false</c>が数値編集</value>
        public bool IsTextEditor
        {
            get
            {
                return isTextEditor;
            }
            set
            {
                if (isTextEditor != value)
                {
                    isTextEditor = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// 警告文
        /// </summary>
        /// <value>The caution text.</value>
        public String CautionText
        {
            get
            {
                return _cautionText;
            }
            set
            {
                _cautionText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shown as the caution text only when a numeric value fails the range check.
        /// </summary>
        public string ErrorMsg {
            get
            {
                return _errorMsg;
            }
            set {
                _errorMsg = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Updateボタンの活性化
        /// </summary>
        private void SetUpdateEnable()
        {
            CautionText = "";
            BtnEnable = true;
        }

        /// <summary>
        /// 非活性化
        /// </summary>
        /// <param name="message">Message.</param>
        private void SetUpdateDisable(String message = "")
        {
            // The message defaults to empty, so the blank-input path disables the button without
            // showing a warning.
            CautionText = message;
            BtnEnable = false;
        }
    }
}

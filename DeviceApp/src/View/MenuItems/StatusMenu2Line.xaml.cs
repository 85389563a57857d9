/*
 * Shows a menu item as a two-line layout, copying bound title and value text, value text color and
 * value font style onto its two labels. Each override first compares the old and new values and
 * skips the write when they match.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.MenuItems
{
    /// <summary>
    /// メニューアイテム(2行レイアウト)
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusMenu2Line : AbsMenuItem
    {
        public StatusMenu2Line() : base(false)
        {
            InitializeComponent();

            // This must come after InitializeComponent, because the StatusTitleId label only
            // exists once the XAML has been loaded.
            this.StatusTitleId.LineHeight = 0;
        }

        /// <summary>
        /// タイトル設定プロパティ変更イベントを実施します。
        /// </summary>
        /// <param name="bindable">変更対象項目</param>
        /// <param name="oldValue">変更前項目</param>
        /// <param name="newValue">変更後項目</param>
        protected override void DoTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // When oldValue is null, the ?. gives null and the ?? turns it into false, so the text
            // is always written; for example, null to "A" sets the text, while "A" to "A" returns
            // early. A non-string value makes the cast throw InvalidCastException.
            if (((string)oldValue)?.Equals((string)newValue) ?? false)
            {
                return;
            }
            this.StatusTitleId.Text = (string)newValue;
        }

        /// <summary>
        /// 値設定プロパティ変更イベントを実施します。
        /// </summary>
        /// <param name="bindable">変更対象項目</param>
        /// <param name="oldValue">変更前項目</param>
        /// <param name="newValue">変更後項目</param>
        protected override void DoValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Same rule as the title: a null old value always goes on to the write.
            if (((string)oldValue)?.Equals((string)newValue) ?? false)
            {
                return;
            }
            this.StatusValueId.Text = (string)newValue;
        }
        
        /// <summary>
        /// 値テキストカラープロパティ変更イベントを実施します。
        /// </summary>
        /// <param name="oldValue">変更前項目</param>
        /// <param name="newValue">変更後項目</param>
        protected override void DoValueColorPropertyChanged(Color oldValue, Color newValue)
        {
            // Xamarin.Forms Color equality compares the color components, so an equal color skips
            // the reassignment.
            if (oldValue == newValue)
            {
                return;
            }
            this.StatusValueId.TextColor = newValue;
        }

        /// <summary>
        /// 値テキストフォントスタイルプロパティ変更イベントを実施します。
        /// </summary>
        /// <param name="oldValue">変更前項目</param>
        /// <param name="newValue">変更後項目</param>
        protected override void DoValueFontStylePropertyChanged(Controls.CustomLabel.FONT_STYLE oldValue, Controls.CustomLabel.FONT_STYLE newValue)
        {
            // FONT_STYLE values are compared by their enum value.
            if (oldValue == newValue)
            {
                return;
            }
            this.StatusValueId.FontStyle = newValue;
        }
    }
}

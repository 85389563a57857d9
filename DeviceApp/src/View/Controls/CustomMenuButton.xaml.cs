/*
 * A button-like layout that shows a main label and an optional sub label placed beside it inside a
 * RelativeLayout. Its bindable properties push text, visibility, font size and opacity onto the
 * two labels through their change callbacks. The constructor wires size-change handlers so that a
 * resize of the control resizes the label layout, and that in turn resizes or caps the main label.
 * ButtonTapped is raised only when OnButtonTapped is called.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomMenuButton : StackLayout
    {

        #region Properties
        #region IsSubFontSmall
        /// <summary>
        /// Defaults to false with one-way binding; Xamarin.Forms calls the change callback only
        /// when the stored value actually differs.
        /// </summary>
        public static readonly new BindableProperty IsSubFontSmallProperty
            = BindableProperty.Create("IsSubFontSmall", typeof(bool), typeof(CustomMenuButton), false, BindingMode.OneWay, null, IsSubFontSmallPropertyChanged);
        public bool IsSubFontSmall
        {
            set
            {
                this.SetValue(IsSubFontSmallProperty, value);
            }

            get
            {
                return (bool)GetValue(IsSubFontSmallProperty);
            }
        }
        /// <summary>
        /// A true value re-adds the sub label with a Y offset of 2 above the main label instead of
        /// the constructor's 4; false only changes the font size and leaves the position as it was.
        /// </summary>
        private static void IsSubFontSmallPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (CustomMenuButton)bindable;
            // True gives a sub label font size of 8, false gives 10.
            self.SettingButtonSubLableId.FontSize = (bool)newValue == true ? 8 : 10;

            // メインラベルとサブラベルの位置関係を再調整
            if ((bool)newValue)
            {
                // 本当はここでやるのは正しくないが適当なところにこの処理nが実装されていなかったので・・・
                self.LabelRelativeLayoutId.Children.Add(self.SettingButtonSubLableId
                , Constraint.RelativeToView(self.SettingButtonMainLableId,
                                            (l, v) => { return v.X + (v.Width / 2); }),
                  Constraint.RelativeToView(self.SettingButtonMainLableId,
                                            (l, v) => { return v.Y - 2; }));  // MEMO : -2の値意味不明、デバッグマニュアル通りに実装しただけ。
            }
        }
        #endregion

        #region IsGrayOut
        public static readonly new BindableProperty IsGrayOutProperty
            = BindableProperty.Create("IsGrayOut", typeof(bool), typeof(CustomMenuButton), false, BindingMode.OneWay, null, IsGrayOutPropertyChanged);
        public bool IsGrayOut
        {
            set
            {
                this.SetValue(IsGrayOutProperty, value);
            }

            get
            {
                return (bool)GetValue(IsGrayOutProperty);
            }
        }
        private static void IsGrayOutPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (CustomMenuButton)bindable;
            // Both labels get the same reduced opacity when grayed out; false restores full
            // opacity 1.
            self.SettingButtonMainLableId.Opacity = (bool)newValue == true ? 0.3019607843137255 : 1;
            self.SettingButtonSubLableId.Opacity = (bool)newValue == true ? 0.3019607843137255 : 1;
        }
        #endregion

        #region Main
        /// <summary>
        /// Defaults to an empty string and binds two-way.
        /// </summary>
        public static readonly new BindableProperty MainProperty
            = BindableProperty.Create("Main", typeof(string), typeof(CustomMenuButton), string.Empty, BindingMode.TwoWay, null, MainPropertyChanged);

        public string Main
        {
            set
            {
                this.SetValue(MainProperty, value);

            }
            get
            {
                return (string)GetValue(MainProperty);
            }
        }
        private static void MainPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (CustomMenuButton)bindable;

            // Identical text returns early, so the label is not rewritten.
            if (string.Equals((string)oldValue, (string)newValue))
            {
                return;
            }

            // Null or empty text leaves the main label's previous text in place. Setting Main to
            // "" after "Volume" still shows "Volume".
            if (!string.IsNullOrEmpty((string)newValue))
            {
                self.SettingButtonMainLableId.Text = (string)newValue;
            };
        }
        #endregion

        #region Sub
        public static readonly new BindableProperty SubProperty
            = BindableProperty.Create("Sub", typeof(string), typeof(CustomMenuButton), string.Empty, BindingMode.TwoWay, null, SubPropertyChanged);

        public string Sub
        {
            set
            {
                this.SetValue(SubProperty, value);
            }
            get
            {
                return (string)GetValue(SubProperty);
            }
        }
        private static void SubPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (CustomMenuButton)bindable;

            if (string.Equals((string)oldValue, (string)newValue))
            {
                return;
            }
            // Visibility follows whether the text is non-empty. An empty Sub hides the label but
            // keeps its old text.
            self.SettingButtonSubLableId.IsVisible = !string.IsNullOrEmpty((string)newValue);

            if (!string.IsNullOrEmpty((string)newValue))
            {
                self.SettingButtonSubLableId.Text = (string)newValue;
                //iOSの場合、MainLabelの横幅を自動調整にして、幅を広げる
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS, -1 clears the fixed width request so the main label sizes itself
                    // while a sub label is shown.
                    self.SettingButtonMainLableId.WidthRequest = -1;
                }
            };
        }
        #endregion
        #endregion

        #region Field
        public int MaximumWidth { get; private set; }
        #endregion

        #region Constructor
        public CustomMenuButton()
        {
            // This must run first, because the named labels and the layout used below are created
            // here.
            this.InitializeComponent();

            // Shifts the main label by half its size so its layout position becomes its center.
            // For example, 80x20 moves by -40 and -10. The sub label's X constraint, main X plus
            // half its width, then starts at the main label's visible right edge.
            this.SettingButtonMainLableId.SizeChanged += (sender, e) =>
            {
                // Main の Sizeの半分移動する（pt数はAbsoluteでなくRelativeで指定されているため）
                this.SettingButtonMainLableId.TranslationX = -(this.SettingButtonMainLableId.Width / 2);
                this.SettingButtonMainLableId.TranslationY = -(this.SettingButtonMainLableId.Height / 2);
            };

            // メインラベルとサブラベルの位置関係を調整
            this.LabelRelativeLayoutId.Children.Add(this.SettingButtonSubLableId
                , Constraint.RelativeToView(this.SettingButtonMainLableId,
                                            (l, v) => { return v.X + (v.Width / 2); }),
                  Constraint.RelativeToView(this.SettingButtonMainLableId,
                                            (l, v) => { return v.Y - 4; }));  // MEMO : -4の値意味不明、デバッグマニュアル通りに実装しただけ。

            // 自分のサイズが変わったら、全体のラベルのサイズを変更
            this.SizeChanged += (sender, e) =>
            {
                // For example, a control width of 300 gives the label layout 280.
                this.LabelRelativeLayoutId.WidthRequest = this.Width - 20;      //20は左右の余白部
            };

            //最大横幅の設定
            this.LabelRelativeLayoutId.SizeChanged += (sender, e) =>
            {
                //HACK : iOSで横幅10pxの絶対値を設定するとフォントサイズ変更時にラベルの枠がずれるので、差分6pxを引いた数値を設定
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // When Sub is set on iOS, the main label's width is left automatic; otherwise
                    // it is the layout width minus 6, for example 280 gives 274. Sub is read at
                    // the moment the layout resizes.
                    this.SettingButtonMainLableId.WidthRequest =
                        !string.IsNullOrEmpty(Sub) ? -1 : (this.LabelRelativeLayoutId.Width - 6);
                }
                else
                {
                    // The cast truncates, so a layout width of 280.9 gives 274.
                    this.SettingButtonMainLableId.MaximumWidth = (int)(this.LabelRelativeLayoutId.Width - 6);
                }
            };
        }
        #endregion

        #region Event
        public event EventHandler ButtonTapped;

        public void OnButtonTapped()
        {
            // Raised with empty EventArgs; with no subscribers the null-conditional call does
            // nothing.
            this.ButtonTapped?.Invoke(this, new EventArgs());
        }
        #endregion
    }
}

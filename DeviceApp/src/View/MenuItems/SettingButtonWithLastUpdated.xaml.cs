/*
 * Menu item control that copies its bindable properties onto named child views: SubValue goes to
 * SettingButton.Sub, LastUpdated to LastUpdatedId's text, the title to SettingTitleId and the
 * value to SettingButton.Main. The base class reaches this class through the Do* overrides for
 * title, value and gray-out changes. A single tap and a long press run the same path: the bound
 * Command runs first, then the Tapped event fires.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.MenuItems
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingButtonWithLastUpdated : MenuItems.AbsMenuItem
    {
        public static readonly BindableProperty SubValueProperty = BindableProperty.Create(nameof(SubValue), typeof(string), typeof(SettingButtonWithLastUpdated), string.Empty, BindingMode.TwoWay, propertyChanged: SubValuePropertyChanged);

        public string SubValue
        {
            get => (string)GetValue(SubValueProperty);
            set => SetValue(SubValueProperty, value);
        }

        static void SubValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Both arguments are typed object, so this uses the static object equality check,
            // which compares strings by value and treats two nulls as equal; an unchanged value
            // leaves the child view untouched.
            if (string.Equals(oldValue, newValue))
            {
                return;
            }

            var setting = (SettingButtonWithLastUpdated)bindable;
            setting.SettingButton.Sub = (string)newValue;
        }

        public static readonly BindableProperty LastUpdatedProperty = BindableProperty.Create(nameof(LastUpdated), typeof(string), typeof(SettingButtonWithLastUpdated), string.Empty, BindingMode.TwoWay, propertyChanged: LastUpdatedPropertyChanged);

        public string LastUpdated
        {
            get => (string)GetValue(LastUpdatedProperty);
            set => SetValue(LastUpdatedProperty, value);
        }

        static void LastUpdatedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (string.Equals(oldValue, newValue))
            {
                return;
            }

            var setting = (SettingButtonWithLastUpdated)bindable;
            setting.LastUpdatedId.Text = (string)newValue;
        }

        public SettingButtonWithLastUpdated()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so it overrides any line height the XAML gives
            // the title.
            SettingTitleId.LineHeight = 0.0;
        }
        protected override void DoTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null oldValue makes this false, so the first title assignment always reaches the
            // label, even when the new value is null.
            if (oldValue?.Equals(newValue) ?? false)
            {
                return;
            }

            SettingTitleId.Text = (string)newValue;
        }

        protected override void DoValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // nullや""が渡された場合は表示しない
            if (!string.IsNullOrEmpty((string)newValue))
            {
                // An empty value keeps whatever Main text was shown before instead of clearing it.
                SettingButton.Main = (string)newValue;
            }
        }

        public override void OnLongPress()
        {
            // A long press is handled exactly like a single tap.
            Command?.Execute(null);
            Tapped?.Invoke(this, EventArgs.Empty);
        }

        public override void OnSingleTap()
        {
            Command?.Execute(null);
            Tapped?.Invoke(this, EventArgs.Empty);
        }

        protected override void DoIsGrayOutPropertyChanged(bool oldValue, bool newValue)
        {
            if (oldValue.Equals(newValue))
            {
                return;
            }

            // Gray-out dims only the title and disables the button; clearing it restores full
            // opacity and re-enables the button.
            SettingTitleId.Opacity = newValue ? 0.30196078431372547 : 1.0;
            SettingButton.IsEnabled = !newValue;
            SettingButton.IsGrayOut = newValue;
        }
    }
}

/*
 * Renders a battery gauge whose percentage text, fill width and icon opacity follow the bindable
 * Battery value, with -1 meaning no reading. Its charging icon follows IsCharge. Each property's
 * change callback skips unchanged values and queues its view updates on the main thread. The fill
 * is a rectangle whose right margin shrinks as the level rises.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatteryView : ContentView
    {
        public static readonly BindableProperty BatteryProperty = BindableProperty.Create(
            "Battery", typeof(int), typeof(BatteryView), defaultValue: -1,
            BindingMode.OneWay, null, BatteryPropertyChanged);

        public int Battery
        {
            get => (int)GetValue(BatteryProperty);
            set => SetValue(BatteryProperty, value);
        }

        private static void BatteryPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((int)oldValue == (int)newValue)
                return;

            // Batteryの値が変わってしまうため、述語式を使用
            Device.BeginInvokeOnMainThread(() =>
            {
                int batteryValue = (int)newValue;
                var itemControl = (BatteryView)bindable;

                itemControl.BatteryText.Text = (batteryValue == -1) ? "- -" : $"{batteryValue} %";
                // Fill width is 0.4 points per percent, truncated to an int. For 50% num is 20 and
                // the right margin is 40 - 20 + 5 = 25. For 100% the margin is 5, and for -1 it is
                // 45, an empty bar.
                int num = (batteryValue == -1) ? 0 : (int)(batteryValue * 0.4);
                itemControl.BatteryRectId.Margin = new Thickness(3, 2, 40 - num + 5, 0);
                itemControl.BatteryImageId.Opacity = (batteryValue == -1) ? 0.4 : 1;
            });
        }

        public static readonly BindableProperty IsChargeProperty = BindableProperty.Create(
            "IsCharge", typeof(bool), typeof(BatteryView), defaultValue: false,
            BindingMode.OneWay, null, IsChargePropertyChanged);

        public bool IsCharge
        {
            get => (bool)GetValue(IsChargeProperty);
            set => SetValue(IsChargeProperty, value);
        }

        private static void IsChargePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool)oldValue == (bool)newValue)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                ((BatteryView)bindable).IsChargingId.IsVisible = (bool)newValue;
            });

        }

        public BatteryView()
        {
            InitializeComponent();

            // Matches the empty-bar margin for -1, because the default value does not run
            // BatteryPropertyChanged.
            BatteryRectId.Margin = new Thickness(3, 2, 45, 0);
        }
    }
}

/*
 * Shows a titled setting button as a menu item. Its bindable properties and base-class hooks pass
 * title, value, sub text, size, font choice and gray-out state to the SettingTitleId label and the
 * SettingButton control defined in XAML. Each change goes one way, from this item into the child
 * controls, through static callbacks that cast the bindable back to this type. Single taps and
 * long presses both run Command and then raise Tapped, so callers cannot tell them apart.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.MenuItems
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingButtonMenu : AbsMenuItem
    {
        public enum BUTTON_SIZE
        {
            Normal,
            Large
        }

        /// <summary>
        /// Defaults to false, and the callback copies each new value straight onto the inner
        /// button.
        /// </summary>
        public static readonly BindableProperty IsSubFontSmallProperty
            = BindableProperty.Create("IsSubFontSmall", typeof(bool), typeof(SettingButtonMenu),
                false, BindingMode.TwoWay, null, IsSubFontSmallPropertyChanged);
        public bool IsSubFontSmall
        {
            get => (bool)GetValue(IsSubFontSmallProperty);
            set => SetValue(IsSubFontSmallProperty, value);
        }
        private static void IsSubFontSmallPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SettingButtonMenu)bindable;
            control.SettingButton.IsSubFontSmall = (bool)newValue;
        }

        /// <summary>
        /// Defaults to Normal, and the callback turns the size into a concrete width on the inner
        /// button.
        /// </summary>
        public static readonly BindableProperty ButtonSizeProperty
            = BindableProperty.Create("ButtonSize", typeof(BUTTON_SIZE), typeof(SettingButtonMenu),
                BUTTON_SIZE.Normal, BindingMode.TwoWay, null, ButtonSizePropertyChanged);
        public BUTTON_SIZE ButtonSize
        {
            get => (BUTTON_SIZE)GetValue(ButtonSizeProperty);
            set => SetValue(ButtonSizeProperty, value);
        }
        private static void ButtonSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SettingButtonMenu)bindable;
            // Large gives a width of 156, and every other value, including an enum value cast from
            // an undefined number, gives 126.
            if (((BUTTON_SIZE)newValue) == BUTTON_SIZE.Large)
            {
                control.SettingButton.WidthRequest = 156;
            }
            else
            {
                control.SettingButton.WidthRequest = 126;
            }
        }

        public static readonly BindableProperty SubValueProperty
            = BindableProperty.Create("SubValue", typeof(string), typeof(SettingButtonMenu),
                string.Empty, BindingMode.TwoWay, null, SubValuePropertyChanged);
        public string SubValue
        {
            get => (string)GetValue(SubValueProperty);
            set => SetValue(SubValueProperty, value);
        }
        private static void SubValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Skips an unchanged string, and string.Equals counts two nulls as equal, so null to
            // null does nothing.
            if (string.Equals((string)oldValue, (string)newValue))
            {
                return;
            }
            var control = (SettingButtonMenu)bindable;
            control.SettingButton.Sub = (string)newValue;
        }

        public SettingButtonMenu()
        {
            InitializeComponent();

            // This runs after InitializeComponent, so it overrides any line height the XAML gave
            // the title label.
            SettingTitleId.LineHeight = 0;

            ButtonSize = BUTTON_SIZE.Normal;
        }

        protected override void DoTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // When the old title is null the check is false, so a change from null to null still
            // reaches the assignment.
            if (oldValue?.Equals(newValue) == true)
            {
                return;
            }
            SettingTitleId.Text = (string)newValue;
        }
        protected override void DoValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Null or empty values are ignored, so clearing Value leaves the button's previous
            // main text on screen.
            if (!string.IsNullOrEmpty((string)newValue))
            {
                SettingButton.Main = (string)newValue;
            }
        }

        /// <summary>
        /// A long press does exactly what a single tap does: Command runs with a null parameter,
        /// then Tapped is raised.
        /// </summary>
        public override void OnLongPress()
        {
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
            if (oldValue == newValue)
            {
                return;
            }
            // When grayed out, the title drops to a fixed low opacity, and the button is both
            // marked gray and disabled so it can't be pressed.
            SettingTitleId.Opacity = newValue ? 0.30196078431372547 : 1;
            SettingButton.IsGrayOut = newValue;
            SettingButton.IsEnabled = !newValue;
        }
    }
}

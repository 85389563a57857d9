/*
 * Shows a two-line setting button as a menu item, with no sub text, size or font properties. Title
 * and value go to SettingTitleId and SettingButton, both kinds of tap run Command and then raise
 * Tapped, and gray-out dims the title and disables the button.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.MenuItems
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingButtonMenu2Line : AbsMenuItem
    {
        public SettingButtonMenu2Line()
        {
            InitializeComponent();

            SettingTitleId.LineHeight = 0;
        }

        /// <summary>
        /// A null old title never stops the update, so null to null still assigns the text.
        /// </summary>
        protected override void DoTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue?.Equals(newValue) == true)
            {
                return;
            }
            SettingTitleId.Text = (string)newValue;
        }
        /// <summary>
        /// Null or empty values are dropped, so the button keeps its previous main text.
        /// </summary>
        protected override void DoValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!string.IsNullOrEmpty((string)newValue))
            {
                SettingButton.Main = (string)newValue;
            }
        }

        /// <summary>
        /// A long press runs the same sequence as a single tap.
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
            SettingTitleId.Opacity = newValue ? 0.30196078431372547 : 1;
            SettingButton.IsEnabled = !newValue;
            SettingButton.IsGrayOut = newValue;
        }
    }
}

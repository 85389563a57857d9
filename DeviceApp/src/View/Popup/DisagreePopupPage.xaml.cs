using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.Popup
{
    /// <summary>
    /// Tells the user that the app can't be used without agreeing to the terms; OK closes it and
    /// the terms screen stays open.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisagreePopupPage : PopupPage
    {
        public DisagreePopupPage()
        {
            InitializeComponent();
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this, true);
        }
    }
}

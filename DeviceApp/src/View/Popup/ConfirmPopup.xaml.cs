/*
 * Shows a message popup whose button either hands the click to a subscriber or closes the popup
 * itself.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.ViewModel;
using Rg.Plugins.Popup.Services;


namespace DeviceApp.View.Popup
{
    public partial class ConfirmPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public EventHandler ButtonClicked;
        public ConfirmPopup(string message)
        {
            InitializeComponent();
            this.BackgroundColor = new Xamarin.Forms.Color(0, 0, 0, 0.4);
            this.Message.Text = message;
        }
        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the dimmed background is tapped.
            return false;
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            // If a handler is attached, the popup does not close itself, so closing it is up to
            // that handler.
            if (ButtonClicked != null)
                ButtonClicked(this, e);
            else
                await PopupNavigation.Instance.RemovePageAsync(this,true);
        }
    }
}

/*
 * Shows a message in a popup with OK and Cancel buttons over a dimmed background that ignores
 * taps, so only a button can answer it. Each button raises its public handler if one is assigned,
 * and otherwise closes the popup through PopupNavigation. The handlers are checked at click time,
 * so they can be set any time before the user taps.
 */
using System;
using DeviceApp.Resource;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AskPopup : PopupPage
    {
        /// <summary>The OK button clicked.</summary>
        public EventHandler OkButtonClicked;

        /// <summary>The cancel button clicked.</summary>
        public EventHandler CancelButtonClicked;

        public AskPopup(string message)
        {
            InitializeComponent();

            BackgroundColor = new Color(0d, 0d, 0d, 0.4);
            // Message is created by InitializeComponent, so this must come after that call.
            Message.Text = message;
        }

        /// <summary>
        /// Returning false keeps a tap on the dimmed background from closing the popup.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        private async void OkButton_Clicked(object sender, EventArgs e)
        {
            // 明示的に指定されていれば，そのイベントハンドラを，
            // そうでなければデフォルトのイベントハンドラを呼ぶ
            if (OkButtonClicked != null)
            {
                OkButtonClicked?.Invoke(this, e);
            }
            else
            {
                await PopupNavigation.Instance.RemovePageAsync(this);
            }
        }

        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            // 明示的に指定されていれば，そのイベントハンドラを，
            // そうでなければデフォルトのイベントハンドラを呼ぶ
            if (CancelButtonClicked != null)
            {
                CancelButtonClicked?.Invoke(this, e);
            }
            else
            {
                await PopupNavigation.Instance.RemovePageAsync(this);
            }
        }
    }
}

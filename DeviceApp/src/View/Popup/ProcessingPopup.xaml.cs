/*
 * Shows a popup page with a message, an optional activity indicator and an optional cancel button.
 * Each constructor sets the message and then sets the indicator, background-tap closing and cancel
 * button through the public setters, which can also be called later. A cancel tap is passed on to
 * CancelButtonClicked, and a background tap closes the popup only when background close was turned
 * on.
 */
using DeviceApp.View.Controls;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.Popup
{
    public partial class ProcessingPopup : PopupPage
    {
        public EventHandler CancelButtonClicked;

        private bool IsBackgroundClose = false;
        public ProcessingPopup()
        {
            InitializeComponent();

            // Only this constructor sets the 40% black backdrop; the others keep the default
            // background.
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }

        public ProcessingPopup(string message)
        {
            InitializeComponent();

            Message.Text = message;
            SetCancelButton(false);
        }

        /// <summary>
        /// C# prefers an overload that needs no default values, so new ProcessingPopup("x") calls
        /// the single-string constructor and ("x", true) calls the cancelButton constructor, not
        /// this one.
        /// </summary>
        public ProcessingPopup(string message, bool progressVisible = true, bool backgroundClose = false)
        {
            InitializeComponent();

            Message.Text = message;
            SetProgressVisible(progressVisible);
            SetBackgroundClose(backgroundClose);
            SetCancelButton(false);
        }

        public ProcessingPopup(string message, bool cancelButton)
        {
            InitializeComponent();
            Message.Text = message;
            SetProgressVisible(true);
            SetBackgroundClose(false);
            SetCancelButton(cancelButton);
        }

        public void SetProgressVisible(bool visible)
        {
            indicator.IsVisible = visible;
        }

        public void SetBackgroundClose(bool close)
        {
            IsBackgroundClose = close;
        }

        public void SetCancelButton(bool valid)
        {
            CancelButton.IsVisible = valid;
        }

        /// <summary>
        /// Rg.Plugins.Popup uses the returned value to decide whether a tap outside the content
        /// closes the page.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return IsBackgroundClose;
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            // The popup itself is passed as sender, and the call is skipped when nobody is
            // subscribed.
            CancelButtonClicked?.Invoke(this, e);
        }
    }
}

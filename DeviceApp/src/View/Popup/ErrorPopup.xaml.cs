/*
 * Shows a dimmed popup with a title and removes it from the popup stack three seconds after it
 * appears, or earlier when Dismiss is called. The timed path and the manual path share the Removed
 * flag, so whichever runs first removes the page and the other skips it. The custom animation
 * hides the page, fades it in, and on removal fades it out while sliding it upward.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorPopup : PopupPage
    {
        bool Removed = false;

        public ErrorPopup(string title)
        {
            InitializeComponent();           

            Animation = new ErrorPopupAnimation();
            popupTitle.Text = title;

            // Black at 40% alpha dims whatever lies behind the popup.
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DismissPopup();
        }

        private async void DismissPopup() {
            // Because the method is async void, OnAppearing returns at once while this delay runs.
            await Task.Delay(3000);
            if (!Removed) {
                Removed = true;
                await PopupNavigation.Instance.RemovePageAsync(this, true);
            }
        }

        public void Dismiss() {
            // Removal is posted to the main thread, so callers on any thread can use this.
            Device.BeginInvokeOnMainThread(async () => {
                if (!Removed)
                {
                    Removed = true;
                    await PopupNavigation.Instance.RemovePageAsync(this, true);
                }
            });
        }
    }

    class ErrorPopupAnimation : IPopupAnimation
    {
        public async Task Appearing(Xamarin.Forms.View content, PopupPage page)
        {
            await page.FadeTo(1, 50);
        }

        public async Task Disappearing(Xamarin.Forms.View content, PopupPage page)
        {
            // The fade and the slide each take 300 ms and run together, and removal waits for both
            // to finish.
            await Task.WhenAll(page.FadeTo(0, 300), page.TranslateTo(page.X, -40, 300, Easing.SinOut));
        }

        public void Disposing(Xamarin.Forms.View content, PopupPage page)
        {
        }

        public void Preparing(Xamarin.Forms.View content, PopupPage page)
        {
            // Starting at zero opacity lets Appearing fade the page in from invisible.
            page.Opacity = 0;
        }
    }
}

/*
 * Helpers for popups shown through Rg.Plugins.Popup: closing a popup by reference, showing a busy
 * indicator while an async task runs, and showing confirm popups that close on their button and
 * then run an optional callback. ShowingPopup records the confirm popups that are open. ShowPopup
 * uses it to skip a new popup while another is shown, unless overlap is allowed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using DeviceApp.Common;
using Rg.Plugins.Popup.Pages;

namespace DeviceApp.View.Popup
{
    public static class PopupUtility
    {
        static List<ConfirmPopup> ShowingPopup = new List<ConfirmPopup>();

        public static void ClosePopup(ref PopupPage popup)
        {
            if (null != popup)
            {
                var tmp = popup;
                // The caller's reference is cleared before removal starts, so a second call with
                // the same variable does nothing; the removal itself is not awaited.
                popup = null;
                PopupNavigation.Instance.RemovePageAsync(tmp, true);
            }
        }

        public static async Task ExecuteAsyncTaskWithActiveIndicatiorAsync(Func<Task> func)
        {
            var popup = new ActiveIndicator();


            await PopupNavigation.Instance.PushAsync(popup);
            // The indicator is removed whether or not func throws.
            try
            {
                await func();
            }
            finally
            {
                await PopupNavigation.Instance.RemovePageAsync(popup);
            }
        }

        public static void PushAndPop(string message, Func<Task> callback, bool allowOverlap = false)
        {
            // PopAsync closes whatever popup is on top, while PushAndRemovePage removes this exact
            // confirm popup.
            ShowPopup(message, callback, (p) => PopupNavigation.Instance.PopAsync(), allowOverlap);
        }
        public static void PushAndPop(string message)
        {
            PushAndPop(message, null);
        }

        public static void PushAndRemovePage(string message, Func<Task> callback, bool allowOverlap = false)
        {
            ShowPopup(message, callback, (p) => PopupNavigation.Instance.RemovePageAsync(p), allowOverlap);
        }

        public static void PushAndRemovePage(string message, bool allowOverlap = false)
        {
            PushAndRemovePage(message, null, allowOverlap);
        }


        private static void ShowPopup(string message, Func<Task> callback, Func<PopupPage, Task> innerFunc, bool allowOverlap)
        {
            // All list access runs on the main thread, and the popup is added to ShowingPopup
            // before PushAsync awaits, so a call queued meanwhile already sees it as open.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (ShowingPopup.Count > 0 && !allowOverlap)
                {
                    return;
                }

                var popup = new ConfirmPopup(message);
                EventHandler onButtonClicked = null;
                onButtonClicked = async (sender, e) =>
                {
                    // Unsubscribing first makes repeated clicks run the close and the callback
                    // only once.
                    popup.ButtonClicked -= onButtonClicked;
                    await innerFunc(popup);
                    ShowingPopup.Remove(popup);
                    if (null != callback)
                    {
                        await callback();
                    }
                };
                popup.ButtonClicked += onButtonClicked;

                ShowingPopup.Add(popup);

                await PopupNavigation.Instance.PushAsync(popup);
            });
        }
    }
}

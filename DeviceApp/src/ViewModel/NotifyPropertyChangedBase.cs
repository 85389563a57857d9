/*
 * Gives bindable view models helpers that open picker, number, editor and time popups and deliver
 * the user's result back through MessagingCenter. Each helper subscribes under a string key, then
 * pushes a popup that is given the same key, so the popup can send its result on it. When the
 * result arrives, the caller's callback runs and the subscription is removed, so each subscription
 * handles one result. The returned task completes once the popup has been pushed, not when the
 * user answers.
 */
namespace DeviceApp.ViewModel
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using DeviceApp.View.Popup;
    using DeviceApp.ViewModel.Types;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;

    public abstract class NotifyPropertyChangedBase : BindableObject
    {
        /// <summary>
        /// Show Picker Popup
        /// </summary>
        protected async Task ShowPickerPopupAsync(
            string title,
            IList<string> pickerSource,
            int initialSelectedIndex,
            System.Action<PickerPopupViewModel, PickerPopupResult> completedCallback)
        {
            // The key combines the title with the runtime type name, so view models of different
            // types that open popups with the same title do not receive each other's results.
            // Subscribing before the push ensures the listener exists before the popup can send
            // anything.
            MessagingCenter.Subscribe<PickerPopupViewModel, PickerPopupResult>(this, title + this.GetType().Name,
                (sender, args) =>
                {
                    completedCallback(sender, args);
                    // Unsubscribing after the callback makes the subscription one-shot, so a later
                    // popup with the same key does not trigger this callback again.
                    MessagingCenter.Unsubscribe<PickerPopupViewModel, PickerPopupResult>(this, title + this.GetType().Name);
                });

            // Awaiting only the push returns control right away. The result arrives later, through
            // the callback.
            await PopupNavigation.Instance.PushAsync(new PickerPopup(title, title + this.GetType().Name, pickerSource, initialSelectedIndex));
        }

        /// <summary>
        /// Show WidePicker Popup
        /// </summary>
        protected async Task ShowWidePickerPopupAsync(string title, IList<string> pickerList, int selectedIndex, System.Action<PickerPopupViewModel, PickerPopupResult> callback)
        {
            // Same key scheme and one-shot subscription as the normal picker, but the result comes
            // from a WidePickerPopup.
            MessagingCenter.Subscribe<PickerPopupViewModel, PickerPopupResult>(this, title + this.GetType().Name,
                (sender, args) =>
                {
                    callback(sender, args);
                    MessagingCenter.Unsubscribe<PickerPopupViewModel, PickerPopupResult>(this, title + this.GetType().Name);
                });

            await PopupNavigation.Instance.PushAsync(new WidePickerPopup(title, title + this.GetType().Name, pickerList, selectedIndex));
        }

        /// <summary>
        /// Show NumberPicker1Plus1 Popup
        /// </summary>
        /// <param name="title"></param>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        protected async Task ShowNumberPicker1Plus1PopupAsync(
            string title,
            string value,
            string unit,
            float min,
            float max,
            System.Action<NumberPicker1Plus1ViewModel, NumberPicker1Plus1.NumberPicker1Plus1Result> callback)
        {
            // The callback receives the typed result of this popup. The popup is also given the
            // min and max bounds along with the key.
            MessagingCenter.Subscribe<NumberPicker1Plus1ViewModel, NumberPicker1Plus1.NumberPicker1Plus1Result>(this, title + this.GetType().Name,
                (sender, args) =>
                {
                    callback(sender, args);
                    MessagingCenter.Unsubscribe<NumberPicker1Plus1ViewModel, NumberPicker1Plus1.NumberPicker1Plus1Result>(this, title + this.GetType().Name);
                });

            await PopupNavigation.Instance.PushAsync(new NumberPicker1Plus1(title, value, unit, title + this.GetType().Name, min, max));
        }

        /// <summary>
        /// Show EditorAction Popup.
        /// </summary>
        protected async Task ShowEditorPopupAsync(
            EditorPopup.TextParam popParam,
            System.Action<EditorPopupViewModel, EditorPopupResult> callback)
        {
            // Here the key is just popParam.Message, without the type name, so two editor popups
            // open with the same message share a key.
            MessagingCenter.Subscribe<EditorPopupViewModel, EditorPopupResult>(this, popParam.Message,
                (sender, args) =>
                {
                    callback(sender, args);
                    MessagingCenter.Unsubscribe<EditorPopupViewModel, EditorPopupResult>(this, popParam.Message);
                });

           await PopupNavigation.Instance.PushAsync(new EditorPopup(popParam));
        }

        /// <summary>
        /// Show TimePicker Popup
        /// </summary>
        protected async Task ShowTimePickerPopupAsync(
            string title,
            IList<string> hourPickerList,
            IList<string> minPickerList,
            IList<string> secPickerList,
            int hourSelectedIndex,
            int minSelectedIndex,
            int secSelectedIndex,
            double min,
            double max,
            System.Action<TimePickerPopupViewModel, TimePickerPopupResult> completedCallback)
        {
            MessagingCenter.Subscribe<TimePickerPopupViewModel, TimePickerPopupResult>(this, title + this.GetType().Name,
                (sender, args) =>
                {
                    completedCallback(sender, args);
                    MessagingCenter.Unsubscribe<TimePickerPopupViewModel, TimePickerPopupResult>(this, title + this.GetType().Name);
                });
            // The hour, minute and second lists with their selected indices, plus min and max, go
            // to the popup together with the same key used for the subscription.
            var model = new TimePickerPopup(title, title + this.GetType().Name, hourPickerList, minPickerList, secPickerList, hourSelectedIndex, minSelectedIndex, secSelectedIndex, min, max);
            await PopupNavigation.Instance.PushAsync(model);
        }
    }
}

/*
 * Shows a popup page bound to a new view model that holds the caller's title and initial date,
 * plus a reference back to this page. Exceptions wrapped during construction are unwrapped.
 */
using System;
using DeviceApp.ViewModel;
using Xamarin.Forms.Xaml;
namespace DeviceApp.View.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BirthdayPickerPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        private BirthdayPickerPopupViewModel _pickerPopupViewModel;
        public BirthdayPickerPopup(string title, DateTime selectedDate)
        {
            try
            {
                InitializeComponent();
                
                _pickerPopupViewModel = new BirthdayPickerPopupViewModel();
                this.BindingContext = _pickerPopupViewModel;

                _pickerPopupViewModel.TitleText = title;
                _pickerPopupViewModel.SelectedDate = selectedDate;
                _pickerPopupViewModel.Popup = this;

                // Black at 0.4 alpha dims whatever lies behind the popup.
                this.BackgroundColor = new Xamarin.Forms.Color(0, 0, 0, 0.4);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // The caller receives the underlying exception instead of the reflection wrapper.
                throw e.InnerException;
            }
        }

    }
}

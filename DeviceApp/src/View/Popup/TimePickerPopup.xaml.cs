/*
 * Shows a time picker popup built from separate hour, minute and second lists with a starting
 * index for each and a min/max range. All of these go to a TimePickerPopupViewModel, which becomes
 * the page's binding context. The popup then sets the title, the message and a reference back to
 * itself on that view model.
 */
using System.Collections.Generic;
using System.Linq;
using DeviceApp.View.Controls;
using DeviceApp.ViewModel;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.Popup
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class TimePickerPopup : PopupPage
    {
        private TimePickerPopupViewModel _pickerPopupViewModel;

        public TimePickerPopup(string title, string message, IList<string> hourPickerList, IList<string> minPickerList, IList<string> secPickerList, int hourSelectedIndex, int minSelectedIndex, int secSelectedIndex, double min, double max)
        {
            InitializeComponent();

            _pickerPopupViewModel = new TimePickerPopupViewModel(hourPickerList, minPickerList, secPickerList, hourSelectedIndex, minSelectedIndex, secSelectedIndex,min,max);

            BindingContext = _pickerPopupViewModel;

            _pickerPopupViewModel.TitleText = title;
            _pickerPopupViewModel.Message = message;
            // Gives the view model a reference to the page it is bound to.
            _pickerPopupViewModel.Popup = this;

            BackgroundColor = new Color(0, 0, 0, 0.4);
        }
    }
}

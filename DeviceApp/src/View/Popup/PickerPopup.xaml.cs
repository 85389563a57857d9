/*
 * Shows a popup for choosing one entry from a list of strings. A PickerPopupViewModel serves as
 * the binding context and holds the title, message, list, starting index and a reference to this
 * page.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

using DeviceApp.ViewModel;

namespace DeviceApp.View.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerPopup : PopupPage 
    {
        /// <summary>
        /// Public, so code holding the popup can reach its view model.
        /// </summary>
        public PickerPopupViewModel _pickerPopupViewModel;

        public PickerPopup(string title, IList<string> pickerList, int selectedIndex) {
            InitializeComponent();
            _pickerPopupViewModel = new PickerPopupViewModel();

            BindingContext = _pickerPopupViewModel;

            _pickerPopupViewModel.TitleText = title;
            // With this constructor the title doubles as the message text.
            _pickerPopupViewModel.Message = title;
            _pickerPopupViewModel.PickerList = pickerList;
            _pickerPopupViewModel.SelectedIndex = selectedIndex;
            _pickerPopupViewModel.Popup = this;

            BackgroundColor = new Color(0, 0, 0, 0.4);
        }

        /// <summary>
        /// Same as the first constructor, except that the message is passed separately from the
        /// title.
        /// </summary>
        public PickerPopup(string title, string message, IList<string> pickerList, int selectedIndex) {
            InitializeComponent();
            _pickerPopupViewModel = new PickerPopupViewModel();

            BindingContext = _pickerPopupViewModel;

            _pickerPopupViewModel.TitleText = title;
            _pickerPopupViewModel.Message = message;
            _pickerPopupViewModel.PickerList = pickerList;
            _pickerPopupViewModel.SelectedIndex = selectedIndex;
            _pickerPopupViewModel.Popup = this;

            BackgroundColor = new Color(0, 0, 0, 0.4);
        }
    }
}

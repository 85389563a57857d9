/*
 * Shows a single-list picker popup backed by a PickerPopupViewModel that becomes the page's
 * binding context. The two constructors differ only in the message: the first shows the title
 * again as the message. Each one also fills in the list, the starting index and a back-reference
 * to the page, and sets a 40% black background.
 */
using System.Collections.Generic;
using DeviceApp.ViewModel;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.Popup
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class WidePickerPopup : PopupPage
    {
        private PickerPopupViewModel _pickerPopupViewModel;

        /// <summary>
        /// With this overload the title text is shown in both the title and the message slots.
        /// </summary>
        public WidePickerPopup(string title, IList<string> pickerList, int selectedIndex)
        {
            InitializeComponent();

            _pickerPopupViewModel = new PickerPopupViewModel();

            BindingContext = _pickerPopupViewModel;

            _pickerPopupViewModel.TitleText = title;
            _pickerPopupViewModel.Message = title;
            _pickerPopupViewModel.PickerList = pickerList;
            // The index is passed on without a range check against pickerList.
            _pickerPopupViewModel.SelectedIndex = selectedIndex;
            _pickerPopupViewModel.Popup = this;

            BackgroundColor = new Color(0, 0, 0, 0.4);
        }

        public WidePickerPopup(string title, string message, IList<string> pickerList, int selectedIndex)
        {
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

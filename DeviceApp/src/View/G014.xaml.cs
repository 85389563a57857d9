/*
 * Page that builds its view model from the navigation service and a list of uploaded segment IDs,
 * then forwards appearing and disappearing events to it.
 */
using System.Collections.Generic;
using DeviceApp.ViewModel;
using DeviceApp.View.MenuItems;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class G014 : ControlAppContentPage
	{
		public G014(IReadOnlyList<string> uploadedSegmentIdList)
		{
			InitializeComponent();
            this.BindingContext = new G014ViewModel(Navigation, uploadedSegmentIdList);
        }

        /// <summary>
        /// Each override calls the base first, then the view model; the cast expects BindingContext
        /// to still be the G014ViewModel set in the constructor.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (this.BindingContext as G014ViewModel).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (this.BindingContext as G014ViewModel).OnDisappearing();
        }
    }
}

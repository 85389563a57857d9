/*
 * Page code-behind that binds a C055ViewModel, registers jump-to targets and the scroll view, and
 * passes appearing and disappearing events on to the view model's attach and detach calls.
 */
using DeviceApp.Model;
using DeviceApp.ViewModel;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Exceptions;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class C055 : ControlAppContentPage
	{
		public C055 ()
		{
			InitializeComponent ();
            // OnAppearing and OnDisappearing cast BindingContext back to C055ViewModel, so any
            // other type here would make those calls throw.
            BindingContext = new C055ViewModel();
		}
        protected override void RegisteredJumpToDefinition()
        {
            // Keys are localized resource strings, and each maps to an element named in the XAML.
            Definitions.JumpToDictionary = new Dictionary<string, Element>
            {
                { Resource.AppResources.AveragePower, AveragePower },
                { Resource.AppResources.AverageCadence, AverageCadence },
                { Resource.AppResources.AverageSpeed, AverageSpeed },
            };

            Definitions.ScrollViewForJumpTo = scrollView;
        }

        protected override void OnAppearing()
        {
            // The base handler runs before the view model attaches.
            base.OnAppearing();
            (BindingContext as C055ViewModel).OnAttachView();
        }

        protected override void OnDisappearing()
        {
            // The base handler runs before the view model detaches.
            base.OnDisappearing();
            (BindingContext as C055ViewModel).OnDetachView();
        }
    }
}

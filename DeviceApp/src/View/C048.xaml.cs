/*
 * Page that creates its own view model, passes appear and disappear events on to it, and registers
 * two elements and the scroll view as jump targets.
 */
using Xamarin.Forms;
using DeviceApp.ViewModel;
using Xamarin.Forms.Xaml;
using DeviceApp.Resource;
using System.Collections.Generic;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C048 : ControlAppContentPage
    {
        public C048()
        {
			InitializeComponent();
            BindingContext = new C048ViewModel();
        }

		protected override void RegisteredJumpToDefinition()
		{
			// The keys are strings from AppResources, and each one maps to an element defined in
			// the page's XAML.
			Definitions.JumpToDictionary = new Dictionary<string, Element>
			{
				{AppResources.C002AutoSelect, Volume },
				{AppResources.C002BikeSelect, AudibleSelection }
			};
			Definitions.ScrollViewForJumpTo = scrollView;
		}

		protected override void OnAppearing()
		{
			// The base handler runs before the view model is told the page is attached.
			base.OnAppearing();
			(BindingContext as C048ViewModel).OnAttachView();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			(BindingContext as C048ViewModel).OnDetachView();
		}
	}
}

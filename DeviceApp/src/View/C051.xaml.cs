/*
 * Page whose XAML is compiled at build time; it binds a C051ViewModel, registers its MessageTime
 * element as the one jump target inside scrollView, and tells the view model when the page appears
 * or disappears.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class C051 : ControlAppContentPage
	{
		public C051 ()
		{
			InitializeComponent ();
            // The view model gets this page's Navigation, so it must be created in the
            // constructor.
            BindingContext = new ViewModel.C051ViewModel(Navigation);
		}

        protected override void RegisteredJumpToDefinition()
        {
            // A new dictionary replaces any earlier jump map, keyed by a localized resource
            // string.
            Definitions.JumpToDictionary = new Dictionary<string, Element>
            {
                {Resource.AppResources.MessageTime, MessageTime }
            };

            Definitions.ScrollViewForJumpTo = scrollView;
        }


        protected override void OnAppearing()
        {
            // Base handling runs first, then the view model attaches.
            base.OnAppearing();
            (BindingContext as ViewModel.C051ViewModel).OnAttachView();
        }
        protected override void OnDisappearing()
        {
            // The view model detaches each time the page leaves the screen.
            base.OnDisappearing();
            (BindingContext as ViewModel.C051ViewModel).OnDetachView();
        }
    }
}

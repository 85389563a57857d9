/*
 * Code-behind for a wizard page that builds its own view model around itself and hands the page's
 * appearing and disappearing events to that model's attach and detach steps.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DeviceApp.View.Behaviors;
using DeviceApp.ViewModel;

namespace DeviceApp.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class C023 : CycleComputerWizardPage
    {
        public C023()
		{
			InitializeComponent();

            this.BindingContext = new C023ViewModel(this);
		}

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The base call runs first. The cast needs BindingContext to still be the
            // C023ViewModel set in the constructor.
            await (BindingContext as C023ViewModel).OnAttachView();
        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();

            await (BindingContext as C023ViewModel).OnDetachView();
        }
    }
}

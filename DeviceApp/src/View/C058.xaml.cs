/*
 * Page whose view model is built from the page's Navigation in the constructor and is told to
 * attach every time the page appears.
 */
using System;

using Xamarin.Forms;

using DeviceApp.ViewModel;

namespace DeviceApp.View
{
    public partial class C058 : ControlAppContentPage
    {
        public C058()
        {
            InitializeComponent();
            BindingContext = new C058ViewModel(Navigation);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The base handler runs first; the view model attaches on each appearance, not only
            // the first.
            await (BindingContext as C058ViewModel).OnAttachViewAsync();
        }
    }
}

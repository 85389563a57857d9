/*
 * Xamarin.Forms page that binds itself to a C008AddNewPartnerViewModel for the given channel and
 * hands appearing and disappearing events to that view model's attach and detach methods.
 */
using DeviceApp.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C008 : ControlAppContentPage
    {
        public C008(int channel)
        {
            InitializeComponent();
            // Created once per page instance, receiving the page itself and the constructor's
            // channel.
            this.BindingContext = new C008AddNewPartnerViewModel(this, channel);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await (this.BindingContext as C008AddNewPartnerViewModel).OnAttachView();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (this.BindingContext as C008AddNewPartnerViewModel).OnDetachView();
        }
    }
}

/*
 * Works as a pass-through page that pushes either C037 or C038 onto the navigation stack, as
 * chosen by the constructor argument. It binds a C036ViewModel that is given this page's
 * Navigation.
 */
using System;
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C036 : ControlAppContentPage
    {
        public enum ToScreen
        {
            C037,
            C038
        }

        private ToScreen Screen;
        /// <summary>
        /// Stays true until the first OnAppearing finishes, so only the first appearance triggers a
        /// push.
        /// </summary>
        private bool IsTransition = true;

        public C036(ToScreen screen)
        {
            InitializeComponent();

            var viewModel = new C036ViewModel(this.Navigation);
            BindingContext = viewModel;

            Screen = screen;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (IsTransition)
            {
                // 遷移
                if (Screen == ToScreen.C037)
                {
                    await NavigationU.SafePushAsync(Navigation, new C037(), true);
                }
                else
                {
                    await NavigationU.SafePushAsync(Navigation, new C038(), true);
                }
            }
            // The flag is cleared after the awaited push, so later appearances push nothing.
            IsTransition = false;
        }
    }
}

/*
 * Settings page that binds a new C047ViewModel, registers two localized setting titles as jump
 * targets inside scrollView, and forwards appearing and disappearing to the view model's attach
 * and detach calls.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using DeviceApp.ViewModel;
using DeviceApp.View.MenuItems;
using DeviceApp.Resource;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C047 : ControlAppContentPage
    {
        public C047()
        {
            InitializeComponent();
            BindingContext = new C047ViewModel();
        }

        #region Jump to define

        protected override void RegisteredJumpToDefinition()
        {
            // Keys are localized resource strings, so lookups match the current language's titles.
            Definitions.JumpToDictionary = new Dictionary<string, Element>() {
                {AppResources.BrightnessSetting, Brightness},
                {AppResources.BackLightTimer, BackLightTimer}
            };
            Definitions.ScrollViewForJumpTo = scrollView;
        }

        #endregion

        #region override method

        protected override void OnAppearing()
        {
            // The as-cast yields null if BindingContext was replaced, making this call throw.
            base.OnAppearing();
            (BindingContext as C047ViewModel).OnAttachView();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            (BindingContext as C047ViewModel).OnDetachView();
        }

        #endregion
    }
}

/*
 * Binds the page to a C044ViewModel created with its Navigation, registers localized section
 * labels against on-page elements for jump-to scrolling, and refreshes the view model each time
 * the page appears.
 */
using DeviceApp.Resource;
using DeviceApp.ViewModel;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View {
    // SprocketsModel
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C044 : ControlAppContentPage {
        public C044() {
            InitializeComponent();

            C044ViewModel viewModel = new C044ViewModel(Navigation);
            BindingContext = viewModel;
        }
        protected override void RegisteredJumpToDefinition() {
            // Keys are localized AppResources strings, so if two of them resolve to the same text
            // this initializer throws on the duplicate key.
            Definitions.JumpToDictionary = new Dictionary<string, Element>() {
                { AppResources.SprocketsModel, ModelMenu },
                { AppResources.Outer, Outer },
                { AppResources.Inner, Inner },
                { AppResources.Top, Top },
                { AppResources.Low, Low },
            };
            Definitions.ScrollViewForJumpTo = scrollView;
        }
        protected override void OnAppearing() {
            base.OnAppearing();
            ((C044ViewModel)BindingContext).Refresh();
        }
    }
}

using System.Collections.Generic;
using DeviceApp.Resource;
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C057 : ControlAppContentPage
    {
        public C057()
        {
            InitializeComponent();
            // The view model is created once per page instance, so the attach and detach calls
            // below always reach this same object.
            BindingContext = new C057ViewModel();
        }

        protected override void RegisteredJumpToDefinition()
        {
            // Keys are resource strings, each mapped to the element of the same name; if two
            // resource strings were equal, the collection initializer would throw
            // ArgumentException.
            Definitions.JumpToDictionary = new Dictionary<string, Element>
            {
                {AppResources.MMPs10, MMPs10},
                {AppResources.MMPs30, MMPs30},
                {AppResources.MMP1, MMP1},
                {AppResources.MMP3, MMP3},
                {AppResources.MMP5, MMP5},
                {AppResources.MMP10, MMP10},
                {AppResources.MMP20, MMP20},
            };
            Definitions.ScrollViewForJumpTo = scrollView;
        }

        protected override void OnAppearing()
        {
            // The base handler runs before the view model is attached, mirroring OnDisappearing,
            // which detaches after its base call.
            base.OnAppearing();
            (BindingContext as C057ViewModel).OnAttachView();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as C057ViewModel).OnDetachView();
        }
    }
}

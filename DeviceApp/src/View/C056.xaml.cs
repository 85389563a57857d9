/*
 * A Xamarin.Forms page that makes its own view model its binding context and passes the page's
 * appearing and disappearing on to that view model's attach and detach calls. It also registers
 * two resource-keyed elements and the scroll view for jumping.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C056 : ControlAppContentPage {
        public C056() {
            InitializeComponent();
            BindingContext = new ViewModel.C056ViewModel();
        }

        protected override void RegisteredJumpToDefinition() {
            // Each key is a resource string paired with the page element it names.
            Definitions.JumpToDictionary = new System.Collections.Generic.Dictionary<string, Element>
            {
                { Resource.AppResources.AutoPageTransition, AutoPageTransition },
                { Resource.AppResources.SegmentAlert, SegmentAlert }
            };

            Definitions.ScrollViewForJumpTo = scrollView;
        }

        /// <summary>
        /// The base handler runs first, then the view model is attached; this relies on
        /// BindingContext still holding the constructor's view model.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();
            (BindingContext as ViewModel.C056ViewModel).OnAttachView();
        }

        /// <summary>
        /// Detaching mirrors OnAppearing, so the view model is attached only while the page is
        /// shown.
        /// </summary>
        protected override void OnDisappearing() {
            base.OnDisappearing();
            (BindingContext as ViewModel.C056ViewModel).OnDetachView();
        }
    }
}

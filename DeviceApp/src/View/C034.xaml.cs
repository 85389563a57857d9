using DeviceApp.Common;
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C034 : ControlAppContentPage
    {
        /// <summary>
        /// Static, so one value is shared by every instance of this page and persists across
        /// navigations until something reassigns it.
        /// </summary>
        public static C034TransitionSource TransitionSource { get; set; }

#if C034_REPEAT // a repeat of the constructor: C034.Layout.cs holds the one that is built
        public C034()
        {
            InitializeComponent();

            BindingContext = new C034ViewModel(Navigation);
        }
#endif

        protected override void OnAppearing()
        {
            // Runs on each appearance, not once, so returning to this page restarts the view
            // model's work.
            base.OnAppearing();
            (BindingContext as C034ViewModel).OnAttachView();
        }
    }
}

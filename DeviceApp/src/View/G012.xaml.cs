/*
 * Wires a Xamarin.Forms page to a G012ViewModel built from the page's navigation, and forwards the
 * page's appearing and disappearing events to that view model after the base handling runs.
 */
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class G012 : ControlAppContentPage
    {
        public G012()
        {
            InitializeComponent();
            // OnAppearing and OnDisappearing cast BindingContext back to G012ViewModel, so it must
            // stay this type.
            BindingContext = new G012ViewModel(this.Navigation);
        }

        /// <summary>
        /// 画面表示時
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            //表示イベント
            (this.BindingContext as G012ViewModel).OnAppearing();
        }

        /// <summary>
        /// 非表示時
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            //非表示イベント
            (this.BindingContext as G012ViewModel).OnDisappearing();
        }

    }
}

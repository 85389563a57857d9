/*
 * Page that reloads data from its bound view model each time it appears.
 */
using DeviceApp.View.MenuItems;
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class G010DeviceSetting : ControlAppContentPage
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public G010DeviceSetting()
        {
            // XAML の読み込み
            InitializeComponent();
        }

        /// <summary>
        /// Because the method is async void, the framework's call returns at the first await and
        /// data loading finishes later.
        /// </summary>
        protected async override void OnAppearing()
        {
            // Runs the base page's appearing logic before the data request starts.
            base.OnAppearing();
            // データの取得を行う。
            await (BindingContext as G010ViewModel).GetData();
        }
    }
}

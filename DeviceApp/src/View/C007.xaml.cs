/*
 * Xamarin.Forms page that creates its view model from a channel number and its own Navigation,
 * then awaits the view model's OnAttachView when shown and calls OnDetachView when hidden.
 */
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{

    /// <summary>
    /// デバイス情報リスト画面
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C007 : ControlAppContentPage
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="channel">チャンネル</param>
        public C007(int channel)
        {
            InitializeComponent();
            // The view model is created after InitializeComponent, and bindings resolve against
            // it.
            this.BindingContext = new C007ViewModel(channel, this.Navigation);
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Because OnAppearing is async void, nothing awaits this call, so the page appears
            // before OnAttachView finishes.
            await (this.BindingContext as C007ViewModel).OnAttachView();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (this.BindingContext as C007ViewModel).OnDetachView();
        }
    }
}

/*
 * Page with a Close toolbar button at the front that pops this page modally, and with its appear,
 * disappear and resume events forwarded to a C016ViewModel built with the page itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Common;
using DeviceApp.ViewModel;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C016 : ControlAppContentPage
    {
        private ToolbarItem CloseMenu;

        public C016()
        {
            InitializeComponent();

            // 閉じるボタンの追加
            CloseMenu = new ToolbarItem()
            {
                Text = Resource.AppResources.Close,
                Priority = 1,
            };
            CloseMenu.Clicked += async (s, e) => {
                await Navigation.SafePopModalAsync(typeof(C016), true);
            };
            // Inserting at index 0 puts Close first, which is what RegisteredJumpToDefinition
            // relies on.
            ToolbarItems.Insert(0, CloseMenu);

            // バインディング設定
            BindingContext = new C016ViewModel(this);
        }

        protected override void RegisteredJumpToDefinition()
        {
            // Removes whatever item is first, which is the Close button unless another item has
            // been inserted ahead of it.
            ToolbarItems.RemoveAt(0);
        }

        #region ライフサイクル
        protected override void OnAppearing()
        {
            // The base handler runs before the view model set in the constructor is notified.
            base.OnAppearing();
            (BindingContext as C016ViewModel).OnAttachView();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as C016ViewModel).OnDetachView();
        }

        public override void OnResume()
        {
            base.OnResume();
            (BindingContext as C016ViewModel).OnResume();
        }
        #endregion
    }
}

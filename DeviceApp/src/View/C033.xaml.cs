/*
 * Builds a settings page whose list is driven by C033ViewModel, giving the view model page
 * callbacks and refreshing it on each appearance.
 */
using Xamarin.Forms;

namespace DeviceApp.View {
    /// <summary>
    ///  C0303:GL/再帰的なグループ
    /// </summary>
    public partial class C033 : DataFieldSettingsPage {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public C033() {
            // Must run before this.list is read, since the XAML load creates that control.
            InitializeComponent();

            //■リストビュー取得
            this.listView = this.list;

            //■ビューモデル作成
            var viewModel = new ViewModel.C033ViewModel(this.Navigation);
            // Hands the view model this page's scroll and selection-clearing methods as delegates.
            viewModel.ScrollTo = this.ScrollTo;
            viewModel.ListViewSelectedItemNull = this.ListViewSelectedItemNull;
            this.BindingContext = viewModel;
        }

        /// <summary>
        /// ライフサイクルメソッド.
        /// </summary>
        protected override void OnAppearing() {
            // Refresh runs on every appearance, so returning to this page reloads the list.
            base.OnAppearing();

            //■一覧更新
            (this.BindingContext as ViewModel.C033ViewModel).Refresh();
        }
    }
}

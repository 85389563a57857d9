/*
 * Shows one page of the target cycle computer's data field page set and lets the user either pick
 * a cell on it or open a pattern choice. The page and page set indexes are read once in the
 * constructor. OnAppearing rebuilds the single page cell from PageSetManager each time, so edits
 * made on later screens show up on return. Choices go to the next screens through
 * Application.Current.Properties: OnTouch stores the touched cell and moves to C038 or C036, and
 * selectPattern_Clicked stores the layout type and opens C034 modally.
 */
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Device;
using DeviceApp.Model.DataField;
using DeviceApp.View.Controls;
using DeviceApp.View.DataFieldLayouts;
using DeviceApp.View.MenuItems;
using DeviceApp.ViewModel.Types;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    // マルチデータフィールドパターン選択画面
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C035 : ControlAppContentPage, IDataFieldCellTouchListener
    {
        // 1ページ目に表示されているページ(初期値設定用に保持する)
        private int PageIndex = 0;

        // 表示ャレイアウト種別(初期値設定用に保持する)
        private int LayoutType = 0;

        // 使用ページインデックス
        private int PageSetIndex;

        private C035DataFieldPagesView dataFieldPagesView;

        // コンストラクタ
        public C035()
        {
            // XAMLを初期化
            InitializeComponent();

            // プロパティから表示箇所のページインデックスを取得
            if (Application.Current.Properties.ContainsKey(PropertiesKey.SelectCustomPageIndex))
            {
                // The stored value is cast straight to int, so it must have been saved as a boxed
                // int; when the key is absent, the first page, index 0, is used.
                PageIndex = (int)Application.Current.Properties[PropertiesKey.SelectCustomPageIndex];
            }

            // A negative current page set number is clamped to 0 below, so -1 selects the first
            // page set.
            var page = (Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer).CretePageSetConfig();

            // 使用中のページセットインデックスを取得
            PageSetIndex = Math.Max(page.Value.CurrentPageSetNumber, 0);

            // ページビューの初期化
            dataFieldPagesView = new C035DataFieldPagesView();
        }

        protected override void OnAppearing()
        {
            // The page holds at most the one cell added below; removing it first keeps repeated
            // appearances from stacking cells.
            if(this.page.Children.Count == 1)
            {
                this.page.Children.RemoveAt(0);
            }

            base.OnAppearing();

            // データフィールドページセットをCyclecomputerから取得して初期化
            CycleComputer device = (Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer);

            var pages = new RangeObservableCollection<DeviceApp.Model.DataField.Page>();
            // PageSetIndex and PageIndex must both be in range of the page set returned here, or
            // the indexing throws.
            Array.ForEach(PageSetManager.GetPageSets(device.DeviceID)[PageSetIndex].PageSet.Pages, p => pages.Add(p));

            dataFieldPagesView.Items.ResetItems(pages);

            // ページインデックスと渡されたピッカー表示用の設定項目を添えて設定ページを返す
            page.Children.Add((Xamarin.Forms.View)dataFieldPagesView.GetItemContent(PageIndex, this));

            // The page's layout type is a numeric string; it is kept so selectPattern_Clicked can
            // pass it on to C034.
            LayoutType = int.Parse(pages[PageIndex].LayoutType);
        }

        // 表示箇所選択時
        public async void OnTouch(string viewType, string id, string allowViewType)
        {
            // プロパティに選んだ値を設定
            Application.Current.Properties[PropertiesKey.CustomPageIndex] = PageIndex.ToString();
            Application.Current.Properties[PropertiesKey.CustomPageSetIndex] = PageSetIndex.ToString();
            Application.Current.Properties[PropertiesKey.CustomPageCellId] = id;
            Application.Current.Properties[PropertiesKey.AllowViewType] = allowViewType;

            // 現在のページ設定値を取得
            CycleComputer device = (Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer);

            // 変更用にプロパティへ保持
            var parts = PageSetManager.GetPartsAttributeSet(PageSetIndex, PageIndex, int.Parse(id), device.DeviceID);
            // Stored together with the touched view type so the next screen starts from this
            // cell's current attributes.
            Application.Current.Properties[PropertiesKey.OriginalPartsAttributeSets] = parts;
            Application.Current.Properties[PropertiesKey.OriginalViewType] = viewType;

            // 表示属性が許可されていない場合
            if (allowViewType == "N")
            {
                // C038設定画面へ遷移
                await NavigationU.SafePushAsync(Navigation, new C038());
            }
            else
            {
                // The view type is matched by its enum name, so "Numerical" leads to C036 set to
                // go on to C038, and any other category leads to C037.
                if (viewType.Equals(DATA_FIELD_CATEGORY.Numerical.ToString()))
                {
                    // 表示画面の種別遷移
                    await NavigationU.SafePushAsync(Navigation, new C036(C036.ToScreen.C038));
                }
                else
                {
                    // 表示画面の種別遷移
                    await NavigationU.SafePushAsync(Navigation, new C036(C036.ToScreen.C037));
                }
            }
        }

        //  データフィールドパターン選択押下時
        private async void selectPattern_Clicked(object sender, EventArgs e)
        {
            // プロパティに選んだ値を設定
            Application.Current.Properties[PropertiesKey.CustomPageIndex] = PageIndex;
            Application.Current.Properties[PropertiesKey.CustomPageSetIndex] = PageSetIndex;

            // レイアウト種別とC034の遷移元を設定
            Application.Current.Properties[PropertiesKey.CustomLayoutType] = LayoutType;
            // Tells C034 that it was opened from this screen.
            C034.TransitionSource = C034.C034TransitionSource.C035;

            // マルチデータフィールドレイアウト選択画面モーダル遷移
            await NavigationU.SafePushModalAsync(Navigation, new C034());

        }
    }

    // データフィールドページView
    internal class C035DataFieldPagesView : DataFieldPagesViewBase
    {
        public C035DataFieldPagesViewCellContent GetItemContent(int index, IDataFieldCellTouchListener touchListener)
        {
            int width = 280;
            int height = 372;
            var viewCell = new C035DataFieldPagesViewCellContent(this, Items[index], touchListener);
            // The same fixed 280 by 372 size is given to the pages view and to the cell it
            // returns.
            ItemSize = new Size(width, height);
            viewCell.HeightRequest = height;
            viewCell.WidthRequest = width;

            return viewCell;
        }
    }

}

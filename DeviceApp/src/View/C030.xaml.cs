/*
 * Shows the data-field pages of one page set in a two-column grid and, when the user taps next,
 * writes that page set to the cycle computer and moves on to the next wizard page. The constructor
 * reads the target cycle computer and the selected page-set index from the application property
 * store. It builds one cell per page and keeps the grid hidden until the page appears.
 * OnSizeAllocated shares the leftover width out as spacing. A static indicator reference blocks
 * repeated taps while a write is running.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DeviceApp.Resource;
using DeviceApp.ViewModel;
using DeviceApp.ViewModel.Types;
using DeviceApp.Model;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.DataField;

using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Exceptions;

using Rg.Plugins.Popup.Services;

using Page = DeviceApp.Model.DataField.Page;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C030 : CycleComputerWizardPage
    {
        #region Variables

        /// <summary>
        /// Read from the property store with the indexer, so the key must already be stored there.
        /// </summary>
        private CycleComputer CyCom;
        /// <summary>
        /// Stays 0 when no selection is stored. It picks the entry in PageSets, the title and the
        /// index sent with the write.
        /// </summary>
        private int PageSetIndex;
        private PageSetRoot[] PageSets;

        /// <summary>
        /// Static, so it is shared by every C030 instance. It is non-null while the indicator popup
        /// is shown.
        /// </summary>
        private static ActiveIndicator ai;

        #endregion Variables

        #region Constructors

        public C030()
        {
            InitializeComponent();

            // プロパティストアからサイクルコンピューターを読み出す。
            this.CyCom = ((IDictionary<string, object>)Application.Current.Properties)[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;

            #region Set Page

            // 表示リストを作成する
            var view = new C030DataFieldPagesView();
            RangeObservableCollection<Page> pages = new RangeObservableCollection<Page> { };

            // The stored index must fall within this array, or the lookup below throws.
            this.PageSets = PageSetManager.GetDefaultPageSet(true);

            this.PageSetIndex = 0;
            if (((IDictionary<string, object>)Application.Current.Properties).ContainsKey(PropertiesKey.SelectedPagesetIndex))
            {
                this.PageSetIndex = (int)((IDictionary<string, object>)Application.Current.Properties)[PropertiesKey.SelectedPagesetIndex];
            }

            // Copies the chosen set's pages into an observable collection so the view's items can
            // be reset in a single call.
            Array.ForEach(this.PageSets[this.PageSetIndex].PageSet.Pages, (Page p) =>
            {
                pages.Add(p);
            });

            view.Items.ResetItems(pages);
            
            string title = "";
            // Indexes 0 to 5 map to PageSet1 to PageSet6 and 6 maps to Training. Any other index
            // leaves the title empty.
            switch (this.PageSetIndex)
            {
                case 0:
                    title = AppResources.PageSet1;
                    break;
                
                case 1:
                    title = AppResources.PageSet2;
                    break;
                
                case 2:
                    title = AppResources.PageSet3;
                    break;
                
                case 3:
                    title = AppResources.PageSet4;
                    break;
                
                case 4:
                    title = AppResources.PageSet5;
                    break;
                
                case 5:
                    title = AppResources.PageSet6;
                    break;
                
                case 6:
                    title = AppResources.Training;
                    break;
                
                default:
                    break;
            }

            this.Title = title;

            #endregion Set Page

            // コンテンツ作成
            this.grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(154) });
            this.grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(154) });

            // ２個づつ追加する
            for (var i = 0; i < pages.Count; i++)
            {
                // A row is added on each even index. For 5 pages, i=0 and i=1 fill row 0, i=2 and
                // i=3 fill row 1, and i=4 fills column 0 of row 2.
                if (i % 2 == 0)
                {
                    // 行を追加する
                    this.grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(224) });
                }
                this.grid.Children.Add(view.GetItemContent(i), i % 2, i / 2);
            }

            // Kept hidden until OnAppearing, after OnSizeAllocated has set the spacing.
            this.grid.IsVisible = false;
        }
        #endregion Constructors

        #region Methods

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // With a width of 360, the two columns use 308 and leave 52. A third of that, about
            // 17.3, becomes the row gap, column gap, top margin and bottom padding.
            double spacing = (width - this.grid.ColumnDefinitions[0].Width.Value * 2) / 3;
            this.grid.RowSpacing = spacing;
            this.grid.ColumnSpacing = spacing;
            
            this.grid.Margin = new Thickness(0,(width - this.grid.ColumnDefinitions[0].Width.Value * 2) / 3, 0, 0);
            this.grid.Padding = new Thickness(0, 0, 0, (width - this.grid.ColumnDefinitions[0].Width.Value * 2) / 3);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.grid.IsVisible = true;
        }

        /// <summary>
        /// 次へボタンが押された時のイベント
        /// </summary>
        /// <param name="sender">イベント発火元</param>
        /// <param name="e">引数</param>
        private async void CustomButton_Clicked(object sender, EventArgs e)
        {
            // Ignores taps while an earlier write is still in progress.
            if(ai != null)
            {
                return;
            }

            // Only warns the user. The write still goes ahead after the alert is closed.
            if (PageSetManager.IsExistLimitedDataFieldPartsInPageSet(PageSetIndex, CyCom, null))
            {
                // ファーム機能更新によって使用できるデータフィールドの種類が拡大したことをユーザーに知らせる。
                await this.DisplayAlert(string.Empty, AppResources.C001FwUpdateRequired, AppResources.OK);
            }

            // アクティブインジケータを表示開始する。
            ai = new ActiveIndicator();
            await PopupNavigation.Instance.PushAsync(ai, true);

            try
            {
                // Navigation below runs only after this write completes without throwing.
                await this.CyCom.CretePageSetConfig().SetPageSet(PageSets[PageSetIndex], PageSetIndex, 1);

                await NavigationU.SafePushAsync(this.Navigation, new C025(false), true);
            }
            catch (Exception)
            {
                // The write or navigation failed; the user stays on this page and may tap again.
            }
            finally
            {
                // アクティブインジケーター消去
                await PopupNavigation.Instance.RemovePageAsync(ai);
                // Clearing the reference allows the button to work again.
                ai = null;
            }

        }
        #endregion Methods
    }

    /// <summary>
    /// Hides the base GetItemContent with new. The constructor calls it through a variable of this
    /// type, so it gets this version.
    /// </summary>
    internal class C030DataFieldPagesView : DataFieldPagesViewBase
    {
        #region DataFieldPagesView Methods

        public new C030DataFieldPagesViewCellContent GetItemContent(int index)
        {
            // Wraps the item at index, so index must be below the Items count.
            return new C030DataFieldPagesViewCellContent(this, this.Items[index]);
        }

        #endregion DataFieldPagesView Methods
    }
}

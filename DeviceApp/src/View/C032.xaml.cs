/*
 * Code-behind for a page that lets the user replace the selected data field page with one of the
 * sample layouts listed under it. The view model gets two callbacks: one rebuilds the selected
 * page from the clicked sample, and the other opens the C033 modal. OnClick repeats the rebuild
 * when the SamplePages control reports a click. OnAppearing activates the view model and opens
 * C033 while no first-visit flag is stored, and OnDisappearing detaches it. An alert is shown
 * first when PageSetManager reports limited parts in the new page for this cycle computer.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DeviceApp.Model;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.DataField;
using DeviceApp.Resource;
using DeviceApp.View.Controls;
using DeviceApp.View.ValueConverters;
using DeviceApp.View.TypeConverters;
using DeviceApp.ViewModel;
using DeviceApp.ViewModel.Types;

using Page = DeviceApp.Model.DataField.Page;

namespace DeviceApp.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class C032 : ControlAppContentPage, IC032ClickListener
    {
        /// <summary>
        /// Kept so the limited-parts check runs against this cycle computer.
        /// </summary>
        private readonly CycleComputer CycleComputer;

		public C032(CycleComputer cycleComputer)
		{
            CycleComputer = cycleComputer;
            BindingContext = new C032ViewModel(cycleComputer, () =>
            {
                // Runs on the main thread, where the bound Pages collection is edited and the
                // alert is shown.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    C032ViewModel vm = BindingContext as C032ViewModel;
                    RangeObservableCollection<Page> pages = vm.Pages;
                    // Nothing is replaced while the sample list is empty; otherwise
                    // SelectedUnderPageIndex indexes into it.
                    if (vm.UnderPages.Count > 0)
                    {
                        string pageNumber = pages[vm.SelectedPageIndex].Number;
                        Page clickedPage = vm.UnderPages[vm.SelectedUnderPageIndex];
                        // The new page keeps the Number of the page it replaces, takes its layout
                        // and parts from the sample and is enabled with EnableValue 1.
                        Page newPage = new Page
                        {
                            Number = pageNumber,
                            EnableValue = 1,
                            LayoutType = clickedPage.LayoutType,
                            Parts = clickedPage.Parts
                        };

                        // Awaited so the page is stored only after any alert is dismissed; it is
                        // stored whether or not the alert appears.
                        await IsExistLimitedPartsInClickedPageAndShowPopup(newPage);

                        pages[vm.SelectedPageIndex] = newPage;
                    }
                });
            }, async () =>
            {
                // Second callback: opens C033 as a modal.
                await NavigationU.SafePushModalAsync(this.Navigation, new C033(), true);
            });

            InitializeComponent();

            (BindingContext as C032ViewModel).OnAttachView();

            // Set after InitializeComponent has created SamplePages from the XAML; clicks from
            // that control arrive in OnClick.
            SamplePages.Listener = this;
		}

        /// <summary>
        /// Does the same replacement as the constructor's first callback.
        /// </summary>
        public void OnClick()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                C032ViewModel vm = BindingContext as C032ViewModel;
                RangeObservableCollection<Page> pages = vm.Pages;
                if (vm.UnderPages.Count > 0)
                {
                    string pageNumber = pages[vm.SelectedPageIndex].Number;
                    Page clickedPage = vm.UnderPages[vm.SelectedUnderPageIndex];
                    Page newPage = new Page
                    {
                        Number = pageNumber,
                        EnableValue = 1,
                        LayoutType = clickedPage.LayoutType,
                        Parts = clickedPage.Parts
                    };

                    await IsExistLimitedPartsInClickedPageAndShowPopup(newPage);

                    pages[vm.SelectedPageIndex] = newPage;
                }
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            (BindingContext as C032ViewModel).OnActive();

            // Only the key's presence is tested, so storing false still counts as shown and C033
            // is not opened automatically again.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(PropertiesKey.DataFieldFirstFlag) == false)
            {
                //DataField画面の初回起動時はチュートリアル表示
                await NavigationU.SafePushModalAsync(this.Navigation, new C033(), true);
                Xamarin.Forms.Application.Current.Properties[PropertiesKey.DataFieldFirstFlag] = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            (BindingContext as C032ViewModel).OnDetachView();
        }

        /// <summary>
        /// P0044_データフィールドページ少項目サンプル画面-単項目のクリックで
        /// 表示しているページが規定外だった場合にポップアップ(モーダルダイアログ)を表示する
        /// </summary>
        /// <param name="newPage"></param>
        private async Task IsExistLimitedPartsInClickedPageAndShowPopup(Page newPage)
        {
            if (PageSetManager.IsExistLimitedDataFieldPartsInPage(newPage, this.CycleComputer))
            {
                await DisplayAlert(
                     String.Empty,
                     AppResources.C001FwUpdateRequired,
                     AppResources.OK);
            }
        }
    }
}

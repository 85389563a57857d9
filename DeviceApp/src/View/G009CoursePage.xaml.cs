/*
 * A course list page that, while visible, subscribes to both course managers, starts their
 * download-and-transmit, and refreshes its view model whenever either reports a change. When the
 * refreshed view model finds no course, it shows a popup whose action pops this page.
 */
using System;
using System.Collections.Generic;
using DeviceApp.Model.RideWithGps;
using DeviceApp.Model.Strava;
using DeviceApp.Resource;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel;
using Xamarin.Forms;

namespace DeviceApp.View
{
    public partial class G009CoursePage : ControlAppContentPage
    {
        public G009CoursePage(IReadOnlyList<string> uploadedList)
        {
            InitializeComponent();
            this.BindingContext = new G009CourseListPageViewModel(uploadedList);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            list.Header = AppResources.G009CourseTransferToCa600 + "\n" + AppResources.TransferredMarkDescription;
            // Registering before DownloadAndTransmit lets any change those calls report reach
            // Refresh.
            CourseManager.RegistCallBack(OnCourseChanged);
            RWGpsCourseManager.RegistCallBack(OnCourseChanged);
            CourseManager.DownloadAndTransmit();
            RWGpsCourseManager.DownloadAndTransmit();
            
            (this.BindingContext as G009CourseListPageViewModel).OnAppearing();
            // Refreshes once here without waiting for a callback, so the list is filled on first
            // display.
            Refresh();
        }

        private void Refresh()
        {
            var vm = this.BindingContext as G009CourseListPageViewModel;
            vm.Refresh();

            if (vm.IsCourseNotFound())
            {
                ShowCounrseNotFoundPopup();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Matches each registration made in OnAppearing, so a hidden page stops refreshing.
            CourseManager.RemoveCallBack(OnCourseChanged);
            RWGpsCourseManager.RemoveCallBack(OnCourseChanged);
            (this.BindingContext as G009CourseListPageViewModel).OnDisappearing();
        }
        private void ShowCounrseNotFoundPopup()
        {
            PopupUtility.PushAndRemovePage(AppResources.G009CourseFileNotFound, async () =>
            {
                await this.Navigation.SafePopAsync(typeof(G009CoursePage));
            }, false);
        }

        /// <summary>
        /// Shared by both managers, so a change from either re-runs Refresh and may show the
        /// not-found popup again.
        /// </summary>
        private void OnCourseChanged()
        {
            Refresh();
        }
    }
}

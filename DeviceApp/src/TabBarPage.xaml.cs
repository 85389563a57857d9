/*
 * Hosts the app's tabs in a tabbed page that starts on MainTab and, on Android, puts the tab bar
 * at the bottom with custom item colors and no elevation. Tab switches reach OnCurrentPageChanged
 * whether they come from SetLivePedalingPage, SetDevicePage or the user. That method then notifies
 * every listener in a static list shared by all instances. Notifications are held back until the
 * page first appears, so the CurrentPage assignment in the constructor reaches no listener.
 */
using DeviceApp.View;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace DeviceApp
{
    public partial class TabBarPage : ControlAppTabbedPage
    {
        /// <summary>
        /// 画面遷移をOSの戻るボタンで戻った際にナビゲーションバーの表示を正しいものにするため
        /// </summary>
        public interface IPageChangeListener
        {
            void OnChangePage();
        }

        /// <summary>
        /// Static, so registrations outlive any single page instance, and a listener is dropped
        /// only through UnregisterListener.
        /// </summary>
        private static IList<IPageChangeListener> PageChangeListeners = new List<IPageChangeListener>();

        /// <summary>
        /// Only OnAppearing sets this, and nothing here clears it, so every tab change after the
        /// first appearance is broadcast.
        /// </summary>
        private bool IsAppering { get; set; } = false;
        public TabBarPage()
        {
            InitializeComponent();
            this.CurrentPage = MainTab;
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            On<Android>().SetBarSelectedItemColor(Color.FromRgb(0xB9, 0x14, 0x40));
            On<Android>().SetBarItemColor(Color.FromRgb(0x50, 0x50, 0x50));
            On<Android>().SetElevation(0);
        }

        public void SetLivePedalingPage()
        {
            this.CurrentPage = LiveTab;
        }

        public void SetDevicePage()
        {
            this.CurrentPage = MainTab;
        }

        protected override void OnAppearing()
        {
            this.IsAppering = true;
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            if (!IsAppering)
            {
                return;
            }
            foreach (var connect in PageChangeListeners)
            {
                connect.OnChangePage();
            }
        }

        /// <summary>
        /// Pedal画面判定
        /// </summary>
        public bool IsLiveTab()
        {
            return this.CurrentPage.Equals(LiveTab);
        }

        public bool IsDeviceTab()
        {
            return this.CurrentPage.Equals(MainTab);
        }

        public bool IsOtherTab()
        {
            return this.CurrentPage.Equals(OtherTab);
        }

        public static void RegisterListener(IPageChangeListener listener)
        {
            // The Contains check keeps each listener in the list once, so registering twice does
            // not produce duplicate OnChangePage calls.
            if (!PageChangeListeners.Contains(listener))
            {
                PageChangeListeners.Add(listener);
            }
        }

        public static void UnregisterListener(IPageChangeListener listener)
        {
            if (PageChangeListeners.Contains(listener))
            {
                PageChangeListeners.Remove(listener);
            }
        }
    }
}

/*
 * A terms-of-use page where the user agrees or disagrees, and can open the terms of service,
 * privacy policy and licence agreement in a web view page. Agree records consent through the app's
 * accessor, then closes this page. Disagree only shows a popup and leaves the page open. Each time
 * the page appears and consent is already recorded, a version popup is shown.
 */
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using DeviceApp.Resource;
using DeviceApp.Model.SyvoTor;
using DeviceApp.View.Popup;

namespace DeviceApp.View
{
    public partial class G002 : ControlAppContentPage
    {
        public G002()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so the consent check is repeated each time.
            if (App.GetSyvoTorAccessor().IsAgreeLegal())
                PopupUtility.PushAndPop(AppResources.VersionPopup);
        }

        /// <summary>
        /// Nothing is recorded here, and the popup push is not awaited.
        /// </summary>
        void Disagree(object sender, EventArgs e)
        {
            //使用条項に同意しないというポップアップを表示
            PopupNavigation.Instance.PushAsync(new DisagreePopupPage(), true);
        }

        async void Agree(object sender, EventArgs e)
        {
            //使用条件に同意したと記録
            App.GetSyvoTorAccessor().AgreeLegal();

            //使用条件画面を閉じる
            await NavigationU.SafePopModalAsync(Navigation, typeof(G002), true);
        }

        async void TermsOfServices(object sender, EventArgs e)
        {
            //リソースから言語別ページを取得
            String url = SyvoTorAccessor.CYCLO_SPHERE_URI + SyvoTorAccessor.CYCLO_SPHERE_TERMS + AppResources.LanguageUrl;
            await NavigationU.SafePushAsync(Navigation, new WebViewPage(url, AppResources.TermsOfService));
            Console.WriteLine(url);
        }

        async void PrivacyPolicy(object sender, EventArgs e)
        {
            //リソースから言語別ページを取得
            String url = SyvoTorAccessor.CYCLO_SPHERE_URI + SyvoTorAccessor.CYCLO_SPHERE_PRIVACY + AppResources.LanguageUrl;
            await NavigationU.SafePushAsync(Navigation, new WebViewPage(url, AppResources.PrivacyPolicy));
        }

        async void EndUserLicenseAgreement(object sender, EventArgs e)
        {
            //リソースから言語別ページを取得
            String url = SyvoTorAccessor.CYCLO_SPHERE_URI + SyvoTorAccessor.CYCLO_SPHERE_EULA + AppResources.LanguageUrl;
            await NavigationU.SafePushAsync(Navigation, new WebViewPage(url, AppResources.EndUserLicenseAgreement));
        }
    }
}

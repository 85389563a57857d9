/*
 * Page whose view model is created on construction, and which maps localized label texts to its
 * named XAML elements and its scroll view so that jump-to navigation can find each setting.
 */
using DeviceApp.View.MenuItems;
using DeviceApp.ViewModel;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C060 : ControlAppContentPage
    {
        public C060()
        {
            InitializeComponent();

            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            BindingContext = new C060ViewModel();
        }

        /// <summary>
        /// 画像遷移ボタン時のクリック対象リストを設定
        /// </summary>
        protected override void RegisteredJumpToDefinition()
        {
            // The keys are resource strings in the current culture, so two translations with the
            // same text would make the initializer throw on the duplicate key.
            Definitions.JumpToDictionary = new Dictionary<string, Element>()
        {
            { Resource.AppResources.UseVirtualPower , VirtualPower},
            { Resource.AppResources.WindDirection , WindDirection},
            { Resource.AppResources.WindVelocity , WindVelocity},
            { Resource.AppResources.BikeWeight , BikeWeight},
            { Resource.AppResources.AccessoryWeight , AccessoryWeight},
            { Resource.AppResources.CdA , CdA},
            { Resource.AppResources.Crr , Crr},
        };

            // The jump-to targets above are located within this scroll view.
            Definitions.ScrollViewForJumpTo = scrollView;
        }
    }
}

using System;
using System.IO;
using DeviceApp.Resource;
using PhoneHost;
using Xunit;

// Xamarin.Forms' platform, the Bluetooth stand-in and the app's accessors are one per process:
// tests that set them up must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeviceApp.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The start as on the phone (stubs/PhoneHost, with the local servers): on a fresh data
        /// folder App first asks for the terms, and refused they stay with a popup that says why; once agreed, its tab page opens on the device tab
        /// with an empty device list, the third tab shows the Other menu, a tap on its app-settings
        /// row opens that page and the back arrow returns.
        /// </summary>
        [Fact]
        public void AppStartsOnItsTabsAndOpensTheOtherMenu()
        {
            Assert.Contains($"# {AppResources.TermsAndConditionsTitle} (G002)", TestApp.FirstScreen);
            Assert.Contains("(DisagreePopupPage)", TestApp.TermsRefused);
            Assert.Contains(AppResources.DisagreePopup, TestApp.TermsRefused);

            var devices = TestApp.PastTerms();
            Assert.Contains($"tabs: 1 {AppResources.TabTitleLive} | *2 {AppResources.TabTitleDevice} | 3 {AppResources.TabTitleOther}", devices);
            Assert.Contains("(G003)", devices);
            Assert.Contains(AppResources.G003NoDevice, devices);

            var other = Phone.Do("tab 3");
            Assert.Contains("(G006)", other);
            Assert.Contains(AppResources.G006DeviceAppSetting, other);

            var settings = Phone.Do("tap " + AppResources.G006DeviceAppSetting);
            Assert.Contains($"# {AppResources.G006DeviceAppSetting} (G010DeviceSetting)", settings);
            Assert.Contains("(G006)", Phone.Do("back"));
        }

        /// <summary>
        /// The developer menu: ten taps on the about page's logo ask for a code of six digits, a
        /// picker each; the code that G006Popup compares with opens the debug menu.
        /// </summary>
        [Fact]
        public void DeveloperCodeOnTheAboutPageOpensTheDebugMenu()
        {
            TestApp.PastTerms();
            Phone.Do("tab 3");
            Phone.Do("tap " + AppResources.G006AboutDeviceApp);
            for (int i = 0; i < 9; i++)
                Phone.Do("tap p0118_logo.png");
            Assert.Contains("Picker#6: 0 v", Phone.Do("tap p0118_logo.png"));
            for (int i = 1; i <= 6; i++)
                Phone.Do($"pick Picker#{i} {"029253"[i - 1]}");
            Assert.Contains("(DebugPopup)", Phone.Do("tap " + AppResources.Update));
            Phone.Do("tap " + AppResources.OK);
            Assert.Contains("(G006)", Phone.Do("tap " + AppResources.Close));
        }
    }
}

/*
 * Builds the settings page in code as one vertical stack inside a scroll view, grouped under
 * translated captions, with a styled border after every row. Switch rows get their Toggled
 * handlers as they are created. InitializeComponent creates every menu field, so those fields are
 * null until it has run.
 */
using DeviceApp.View.MenuItems;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    public partial class C002 : ControlAppContentPage
    {
        #region # Instance variables
        private ScrollView scrollView;
        /// <summary>
        /// Each switch is created in InitializeComponent with its Toggled handler attached there.
        /// </summary>
        private SwitchMenu sAutoSelect, sAutoPage, sCourseOutAlert, sNavigation, sCueAlert, sAutoCornerScale, sNorthUp, sAutoCuePoint;
        private SettingButtonMenu2Line SelectBike, BikeName;
        private LinkMenu sensor, sltool, sldisplay, slsound, slgear, slalert, slcyclo, sllivesegment, slsystem, sldevice, sllog, slrider, slaverage;
        private LinkWithValue1LineMenu GPS, WiFi;
        private SettingButtonMenu TirePerimeter, BikeTotalDistance, BikeTotalTime, CountDownTime;
        private StatusMenu TotalDistance, TotalTime;
        #endregion

        #region # Public method
        #endregion

        #region # Private method
        private void InitializeComponent()
        {
            Title = Translate("C002Title");

            scrollView = new ScrollView();

            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d
            };

            stack.Children.Add(CreateCaption("Bike"));
            stack.Children.Add(CreateBorder());

            sAutoSelect = new SwitchMenu { Title = Translate("C002AutoSelect") };
            sAutoSelect.Toggled += OnAutoSelect_Toggled;
            stack.Children.Add(sAutoSelect);
            stack.Children.Add(CreateBorder());

            stack.Children.Add(new SpaceLine { HeightType = AbsMenuItem.HEIGHT_TYPE.Half });
            stack.Children.Add(CreateBorder());

            SelectBike = new SettingButtonMenu2Line { Title = Translate("C002BikeSelect") };
            stack.Children.Add(SelectBike);
            stack.Children.Add(CreateBorder());

            sensor = new LinkMenu { Title = Translate("Sensors") };
            stack.Children.Add(sensor);
            stack.Children.Add(CreateBorder());

            sltool = new LinkMenu { Title = Translate("C002Tool") };
            stack.Children.Add(sltool);
            stack.Children.Add(CreateBorder());

            GPS = new LinkWithValue1LineMenu { Title = Translate("GPS") };
            stack.Children.Add(GPS);
            stack.Children.Add(CreateBorder());

            sldisplay = new LinkMenu { Title = Translate("Display") };
            stack.Children.Add(sldisplay);
            stack.Children.Add(CreateBorder());

            slsound = new LinkMenu { Title = Translate("Sound") };
            stack.Children.Add(slsound);
            stack.Children.Add(CreateBorder());

            slgear = new LinkMenu { Title = Translate("Gear") };
            stack.Children.Add(slgear);
            stack.Children.Add(CreateBorder());

            TirePerimeter = new SettingButtonMenu
            {
                Title = Translate("WheelCircumference"),
                SubValue = Translate("MilliUnit")
            };
            stack.Children.Add(TirePerimeter);
            stack.Children.Add(CreateBorder());

            BikeName = new SettingButtonMenu2Line { Title = Translate("C002BikeName") };
            stack.Children.Add(BikeName);
            stack.Children.Add(CreateBorder());

            BikeTotalDistance = new SettingButtonMenu { Title = Translate("C002BikeTotalDistance") };
            BikeTotalDistance.SetValue(AbsMenuItem.IsGrayOutProperty, true);
            stack.Children.Add(BikeTotalDistance);
            stack.Children.Add(CreateBorder());

            BikeTotalTime = new SettingButtonMenu();
            BikeTotalTime.SetValue(SettingButtonMenu.IsSubFontSmallProperty, true);
            BikeTotalTime.Title = Translate("C002BikeTotalTime");
            BikeTotalTime.SubValue = Translate("Hour");
            BikeTotalTime.SetValue(AbsMenuItem.IsGrayOutProperty, true);
            stack.Children.Add(BikeTotalTime);
            stack.Children.Add(CreateBorder());

            TotalDistance = new StatusMenu { Title = Translate("TotalDistance") };
            stack.Children.Add(TotalDistance);
            stack.Children.Add(CreateBorder());

            TotalTime = new StatusMenu { Title = Translate("TotalTime") };
            stack.Children.Add(TotalTime);
            stack.Children.Add(CreateBorder());

            stack.Children.Add(new SpaceLine());
            stack.Children.Add(CreateCaption("Training"));
            stack.Children.Add(CreateBorder());

            sAutoPage = new SwitchMenu { Title = Translate("C002AutoChangePage") };
            sAutoPage.Toggled += OnAutoPage_Toggled;
            stack.Children.Add(sAutoPage);
            stack.Children.Add(CreateBorder());

            CountDownTime = new SettingButtonMenu
            {
                Title = Translate("C002CountDownTime"),
                SubValue = Translate("Seconds")
            };
            stack.Children.Add(CountDownTime);
            stack.Children.Add(CreateBorder());

            slalert = new LinkMenu { Title = Translate("Alerts") };
            stack.Children.Add(slalert);
            stack.Children.Add(CreateBorder());

            stack.Children.Add(new SpaceLine());
            stack.Children.Add(CreateCaption("C002Setting"));
            stack.Children.Add(CreateBorder());

            WiFi = new LinkWithValue1LineMenu { Title = Translate("WiFiSettings") };
            stack.Children.Add(WiFi);
            stack.Children.Add(CreateBorder());

            slcyclo = new LinkMenu { Title = Translate("SyvoTor") };
            stack.Children.Add(slcyclo);
            stack.Children.Add(CreateBorder());

            sllivesegment = new LinkMenu { Title = Translate("LiveSegment") };
            stack.Children.Add(sllivesegment);
            stack.Children.Add(CreateBorder());

            slsystem = new LinkMenu { Title = Translate("System") };
            stack.Children.Add(slsystem);
            stack.Children.Add(CreateBorder());

            sldevice = new LinkMenu { Title = Translate("Device") };
            stack.Children.Add(sldevice);
            stack.Children.Add(CreateBorder());

            sllog = new LinkMenu { Title = Translate("C002Log") };
            stack.Children.Add(sllog);
            stack.Children.Add(CreateBorder());

            slrider = new LinkMenu { Title = Translate("Rider") };
            stack.Children.Add(slrider);
            stack.Children.Add(CreateBorder());

            slaverage = new LinkMenu { Title = Translate("C002Average") };
            stack.Children.Add(slaverage);
            stack.Children.Add(CreateBorder());

            stack.Children.Add(new SpaceLine());
            stack.Children.Add(CreateCaption("Course"));
            stack.Children.Add(CreateBorder());

            sCourseOutAlert = new SwitchMenu { Title = Translate("C002CourseOutAlert") };
            sCourseOutAlert.Toggled += OnCourseOutAlert_Toggled;
            stack.Children.Add(sCourseOutAlert);
            stack.Children.Add(CreateBorder());

            sNavigation = new SwitchMenu { Title = Translate("C002TurnGuide") };
            sNavigation.Toggled += OnNavigation_Toggled;
            stack.Children.Add(sNavigation);
            stack.Children.Add(CreateBorder());

            sCueAlert = new SwitchMenu { Title = Translate("C002CuePointAlert") };
            sCueAlert.Toggled += OnCueAlert_Toggled;
            stack.Children.Add(sCueAlert);
            stack.Children.Add(CreateBorder());

            sAutoCornerScale = new SwitchMenu { Title = Translate("C002AutoCornerScale") };
            sAutoCornerScale.Toggled += OnAutoCornerScale_Toggled;
            stack.Children.Add(sAutoCornerScale);
            stack.Children.Add(CreateBorder());

            sNorthUp = new SwitchMenu { Title = Translate("NorthUp") };
            sNorthUp.Toggled += OnNorthUp_Toggled;
            stack.Children.Add(sNorthUp);
            stack.Children.Add(CreateBorder());

            sAutoCuePoint = new SwitchMenu { Title = Translate("AutoCuePoint") };
            sAutoCuePoint.Toggled += OnAutoCuePoint_Toggled;
            stack.Children.Add(sAutoCuePoint);
            stack.Children.Add(CreateBorder());

            stack.Children.Add(new BoxView { HeightRequest = 8d });

            scrollView.Content = stack;
            Content = scrollView;
        }

        private CaptionMenu CreateCaption(string key)
        {
            var caption = new CaptionMenu();
            caption.SetValue(CaptionMenu.IsSingleLineProperty, true);
            caption.Value = Translate(key);
            return caption;
        }

        private BoxView CreateBorder()
        {
            return new BoxView { Style = FindStyle("Border1Style") };
        }

        /// <summary>
        /// Page resources are checked before application resources. Null is returned when neither
        /// holds the key.
        /// </summary>
        private Style FindStyle(string key)
        {
            object style;
            if (Resources != null && Resources.TryGetValue(key, out style))
            {
                // The cast throws if the entry under the key is not a Style.
                return (Style)style;
            }
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out style))
            {
                return (Style)style;
            }
            return null;
        }

        private static string Translate(string key)
        {
            var extension = new TranslateExtension { Key = key };
            // The translate markup extension is called from code with a null service provider.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }
        #endregion
    }
}

/*
 * Shows five tappable device entries that each open a G005 page set up for one device type and
 * model, plus a Close toolbar item that dismisses this modal page. Every tap goes through
 * ExecuteIfValidateLocation, which runs the navigation at once on iOS and elsewhere only when
 * location access is permitted and enabled. Before each push or pop, the static TransitionSource
 * of the target page is set so it can tell it was reached from G004.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class G004 : ControlAppContentPage
    {
        public G004()
        {
            InitializeComponent();

            // device1 is the only entry that pairs CycleComputer with the UNKNOWN model; the other
            // entries pass a concrete model.
            device1.Tapped += async (s, a) => {
                await ExecuteIfValidateLocation(async () => {
                    G005.TransitionSource = G005.G005TransitionSource.G004;
                    await NavigationU.SafePushAsync(this.Navigation, new G005(DeviceType.CycleComputer, CacheDataProvider.PMS_MODEL.UNKNOWN));
                });
            };

            device2.Tapped += async (s, a) => 
            {
                await ExecuteIfValidateLocation(async () =>
                {
                    G005.TransitionSource = G005.G005TransitionSource.G004;
                    await NavigationU.SafePushAsync(this.Navigation, new G005(DeviceType.PMS_LR, CacheDataProvider.PMS_MODEL.PM930));
                });
            };

            device3.Tapped += async (s, a) =>
            {
                await ExecuteIfValidateLocation(async () =>
                {
                    G005.TransitionSource = G005.G005TransitionSource.G004;
                    await NavigationU.SafePushAsync(this.Navigation, new G005(DeviceType.PMS_L, CacheDataProvider.PMS_MODEL.PM930));
                });

            };

            device4.Tapped += async (s, a) => 
            {
                await ExecuteIfValidateLocation(async () =>
                {
                    G005.TransitionSource = G005.G005TransitionSource.G004;
                    await NavigationU.SafePushAsync(this.Navigation, new G005(DeviceType.PMS_R, CacheDataProvider.PMS_MODEL.PM930));
                });
            };

            // The chained assignment gives device5 and its PW530Line the same visibility from one
            // flag.
            device5.IsVisible = PW530Line.IsVisible = PW530Utility.IsVisiblePW530InG004;

            device5.Tapped += async (s, a) =>
            {
                await ExecuteIfValidateLocation(async () =>
                {
                    G005.TransitionSource = G005.G005TransitionSource.G004;
                    // This uses the same device type as device3 and differs only in passing the
                    // PW530 model instead of PM930.
                    await NavigationU.SafePushAsync(this.Navigation, new G005(DeviceType.PMS_L, CacheDataProvider.PMS_MODEL.PW530));
                });

            };

            var toolBarItem = new ToolbarItem() { Text = Resource.AppResources.Close, Priority = 1 };
            toolBarItem.Clicked += async (s, e) =>
            {
                G003.TransitionSource = G003.G003TransitionSource.G004;
                await NavigationU.SafePopModalAsync(Navigation, typeof(G004));
            };
            // Inserting at index 0 puts Close ahead of any toolbar items already present.
            this.ToolbarItems.Insert(0, toolBarItem);
        }

        async Task ExecuteIfValidateLocation(Func<Task> func)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                await func();
                return;
            }

            var locationValidator = DependencyService.Get<ILocationValidator>();

            // Both checks must pass; when either fails, the access and setting requests run but
            // func does not, so the user has to tap again.
            if (locationValidator.IsPermittedLocationAccess && locationValidator.IsEnableLocationSetting)
            {
                await func();
            }
            else
            {
                await locationValidator.PermitLocationAccess();
                await locationValidator.EnableLocationSetting();
            }
        }
    }
}

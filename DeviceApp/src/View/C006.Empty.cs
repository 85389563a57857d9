using DeviceApp.View.MenuItems;
using Plugin.BLE.Abstractions.Contracts;
using ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ViewItem = DeviceApp.View.MenuItems;
using ViewComponent = DeviceApp.View.Controls;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C006 : ControlAppContentPage
    {
    }
}

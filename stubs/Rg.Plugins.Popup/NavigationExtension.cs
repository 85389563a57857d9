// Stand-in for the Rg.Plugins.Popup package, which NuGet does not serve here: only the members this app calls.
// View/C001.2.xaml.cs calls Navigation.PushPopupAsync; eight files name this namespace.
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        /// <summary>Pushes onto the same popup stack as PopupNavigation.Instance.PushAsync.</summary>
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
            => PopupNavigation.Instance.PushAsync(page, animate);
    }
}

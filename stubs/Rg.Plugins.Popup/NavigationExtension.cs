// Stand-in for the Rg.Plugins.Popup package, which NuGet does not serve here: only the members this app calls.
// Eight files name this namespace; the one call of its extension (C001.Layout.cs) is in another version's part that isn't built.
namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
    }
}

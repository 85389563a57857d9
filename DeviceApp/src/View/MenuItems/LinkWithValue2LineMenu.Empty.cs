namespace DeviceApp.View.MenuItems
{
    public partial class LinkWithValue2LineMenu
    {
    }
}

/*
 * A blank menu item at normal height that passes two fixed flags to its base.
 */
using Xamarin.Forms;

namespace DeviceApp.View.MenuItems
{
    public class SpaceLine : MenuItems.AbsMenuItem
    {
        public SpaceLine()
            : base(false, true)
        {
            this.HeightType = HEIGHT_TYPE.Normal;
        }
    }
}

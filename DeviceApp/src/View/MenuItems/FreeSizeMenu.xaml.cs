/*
 * Menu item with no XAML whose long press and single tap behave the same: each executes Command
 * with a null parameter, then raises Tapped with this item as sender.
 */
using System;
using Xamarin.Forms;

namespace DeviceApp.View.MenuItems
{
    public class FreeSizeMenu : AbsMenuItem
    {
        public FreeSizeMenu() : base(true, false)
        {
        }
        public override void OnLongPress()
        {
            this.Command?.Execute(null);
            this.Tapped?.Invoke(this, EventArgs.Empty);
        }
        public override void OnSingleTap()
        {
            this.Command?.Execute(null);
            this.Tapped?.Invoke(this, EventArgs.Empty);
        }
    }
}

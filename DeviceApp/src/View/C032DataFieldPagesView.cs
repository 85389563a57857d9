/*
 * A page-list view that decides whether its checkboxes may be cleared, sends clicks on to an
 * optional listener, and builds content for each cell that copies an edited page back into Items.
 */
using Xamarin.Forms;

namespace DeviceApp.View
{
    public class C032DataFieldPagesView : DataFieldPagesViewBase
    {
        public IC032ClickListener Listener;

        public new bool Uncheckable
        {
            get
            {
                int enableCount = 0;                
                foreach (Model.DataField.Page p in this.Items)
                {
                    // Returns as soon as a second enabled page is found; with pages enabled,
                    // disabled, enabled, it stops at the third.
                    if (p.Enable && ++enableCount >= 2)
                        return true;
                }

                return false;
            }
        }

        public static new readonly BindableProperty TapEnableProperty = BindableProperty.Create(
            "TapEnable", typeof(bool), typeof(C032DataFieldPagesView), false, BindingMode.OneWay);
        public bool TapEnable {
            get { return (bool)GetValue(TapEnableProperty); }
            set { SetValue(TapEnableProperty, value); }
        }

        public void OnClick()
        {
            if (Listener != null)
                Listener.OnClick();
        }
        
        public new C032DataFieldPagesViewCellContent GetItemContent(int index)
        {
            // Uncheckable is evaluated once here, so the cell gets its value at creation time.
            var cell = new C032DataFieldPagesViewCellContent(this, Items[index], Uncheckable, this.SelectedIndex == index);
            cell.PropertyChanged += (sender, e) => {
                // Only a "Page" change is copied back, into the index this cell was built for.
                if (e.PropertyName == "Page")
                    Items[index] = cell.Page;
            };

            return cell;
        }
    }
}

/*
 * Builds cell content for each page in the list and writes a cell's replacement page back into the
 * list. Uncheckable turns true once two or more items are enabled. The checkbox is disabled while
 * not selected, and a checked box stays enabled only while Uncheckable is true.
 */
using Xamarin.Forms;

using DeviceApp.Model;
using DeviceApp.Model.DataField;
using DeviceApp.View.Controls;
using Page = DeviceApp.Model.DataField.Page;

namespace DeviceApp.View
{
    // DataFieldPage用
    public class C005DataFieldPagesView : DataFieldPagesViewBase
    {
        public C005DataFieldPagesViewCellContent GetItemContent(int index)
        {
            // The cell receives a snapshot of Uncheckable and whether this index is the selected
            // one.
            var cell = new C005DataFieldPagesViewCellContent(this, Items[index], Uncheckable, SelectedIndex == index);
            cell.PropertyChanged += (sender, e) =>
            {
                // The captured index writes the cell's new Page back into Items.
                if (e.PropertyName == "Page") Items[index] = cell.Page;
            };
            return cell;
        }

        // 外部へ公開するプロパティ
        public bool Uncheckable
        {
            get
            {
                var c = 0;
                foreach (var item in Items)
                {
                    // Stops at the second enabled item; flags true,false,true give true, and one
                    // enabled item gives false.
                    if (item.Enable && ++c >= 2) return true;
                }
                return false;
            }
        }
    }

    public class C005CheckBox : DeviceApp.View.Controls.CheckBox
    {
        // Unchecked状態にさせず、単一選択する
        public static readonly BindableProperty UncheckableProperty =
            BindableProperty.Create(nameof(Uncheckable), typeof(bool), typeof(C005CheckBox), true, BindingMode.OneWay);

        // このコントロールが選択されているか
        public static readonly BindableProperty SelectedProperty = BindableProperty.Create(nameof(Selected), typeof(bool), typeof(C005CheckBox), true, BindingMode.OneWay);

        // オーバーライドする
        public override bool IsEnabled
        {
            get
            {
                if (!Selected) return false;
                // When Uncheckable is false, a checked box is disabled so it cannot be unchecked.
                if (Checked) return Uncheckable && base.IsEnabled;
                else return base.IsEnabled;
            }
            set
            {
                base.IsEnabled = value;
            }
        }

        // 外部へ公開するプロパティ
        public bool Uncheckable
        {
            get
            {
                return (bool)GetValue(UncheckableProperty);
            }
            set
            {
                SetValue(UncheckableProperty, value);
            }
        }
        public bool Selected
        {
            get
            {
                return (bool)GetValue(SelectedProperty);
            }
            set
            {
                SetValue(SelectedProperty, value);
            }
        }
    }
}

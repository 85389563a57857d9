/*
 * A checkbox whose enabled state depends on whether it is checked, so a checked box can be held on
 * while an unchecked one follows the normal enabled setting.
 */
using Xamarin.Forms;
using DeviceApp.View.Controls;

namespace DeviceApp.View
{
    public class C032CheckBox : Controls.CheckBox
    {
        public static new readonly BindableProperty UncheckableProperty = BindableProperty.Create(
            "Uncheckable", typeof(bool), typeof(C032CheckBox), true, BindingMode.OneWay);
        public bool Uncheckable
        {
            get { return (bool)GetValue(UncheckableProperty); }
            set { SetValue(UncheckableProperty, value); }
        }

        public override bool IsEnabled
        {
            get
            {
                // A checked box with Uncheckable false reports false even when the base is
                // enabled; an unchecked box ignores Uncheckable.
                return (Checked)? (Uncheckable && base.IsEnabled) : base.IsEnabled;            
            }
            set
            {
                base.IsEnabled = value;
            }
        }
    }
}

/*
 * Shows a one-line menu row with a title, a value and an icon, updated through override hooks of
 * AbsMenuItem. The title and value labels are only rewritten when the string changes. The icon's
 * visibility shifts the value label's right margin, and gray-out dims all three elements.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.MenuItems
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkWithValue1LineMenu : AbsMenuItem
    {
        public LinkWithValue1LineMenu()
        {
            InitializeComponent();
            this.LinkValueId.LineHeight = 0;
            this.LinkTitleId.LineHeight = 0;
        }

        protected override void DoTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Equal old and new strings skip the update; a null old value never counts as equal,
            // so going from null to "A" still sets the label.
            if ((oldValue as string)?.Equals(newValue as string) ?? false) return;
            LinkTitleId.Text = newValue as string;
        }

        protected override void DoValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((oldValue as string)?.Equals(newValue as string) ?? false) return;
            LinkValueId.Text = newValue as string;
        }

        public override void OnLongPress()
        {
            // Long press does the same as a single tap: it runs Command with a null parameter,
            // then raises Tapped.
            Command?.Execute(null);
            Tapped?.Invoke(this, EventArgs.Empty);
        }

        public override void OnSingleTap()
        {
            Command?.Execute(null);
            Tapped?.Invoke(this, EventArgs.Empty);
        }

        protected override void DoIconVisibilityPropertyPropertyChanged(bool oldValue, bool newValue)
        {
            this.LinkIconId.IsVisible = newValue;
            // A visible icon clears the value label's margin; a hidden icon gives it a 10-unit
            // right margin.
            if (newValue) this.LinkValueId.Margin = new Thickness(0);
            else this.LinkValueId.Margin = new Thickness(0, 0, 10, 0);
        }

        protected override void DoIsGrayOutPropertyChanged(bool oldValue, bool newValue)
        {
            // A repeated value is ignored; otherwise the title, icon and value all switch together
            // between full opacity and the same reduced opacity.
            if (oldValue == newValue) return;
            this.LinkTitleId.Opacity = newValue ? 0.30196078431372547 : 1;
            this.LinkIconId.Opacity = newValue ? 0.30196078431372547 : 1;
            this.LinkValueId.Opacity = newValue ? 0.30196078431372547 : 1;
        }
    }
}

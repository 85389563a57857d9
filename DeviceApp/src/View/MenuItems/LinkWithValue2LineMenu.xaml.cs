/*
 * A menu row that shows a title and a value on two lines, with an optional link icon. Base-class
 * property-change hooks push new values into the labels. It dims elements when it is grayed out or
 * tap-disabled. Single taps and long presses both run the command and then raise Tapped.
 */
using DeviceApp.View.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.MenuItems
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkWithValue2LineMenu : AbsMenuItem
    {
        private const double GRAY_OUT_OPACITY = 0.30196078431372547;

        public LinkWithValue2LineMenu()
        {
            InitializeComponent();

            LinkValueId.LineHeight = 0;
            LinkTitleId.LineHeight = 0;
        }

        public void SetLinkIconVisibility(bool visibility)
        {
            LinkIconId.IsVisible = visibility;
        }

        protected override void DoTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Skips the update when the old and new strings are equal; a null old value never
            // matches, so the first title is always applied.
            if ((oldValue as string)?.Equals(newValue as string) == true) { return; }

            LinkTitleId.Text = (string)newValue;
        }

        protected override void DoValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((oldValue as string)?.Equals(newValue as string) == true) { return; }

            LinkValueId.Text = (string)newValue;
        }

        /// <summary>
        /// A long press behaves exactly like a single tap.
        /// </summary>
        public override void OnLongPress()
        {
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
            LinkIconId.IsVisible = newValue;
        }

        protected override void DoIsGrayOutPropertyChanged(bool oldValue, bool newValue)
        {
            if (oldValue == newValue) { return; }

            LinkTitleId.Opacity = newValue ? GRAY_OUT_OPACITY : 1;
            LinkIconId.Opacity = newValue ? GRAY_OUT_OPACITY : 1;
            LinkValueId.Opacity = newValue ? GRAY_OUT_OPACITY : 1;
        }

        /// <summary>
        /// Dims only the title and icon, not the value. Because gray-out writes the same opacities,
        /// whichever flag changed last decides them.
        /// </summary>
        protected override void DoIsDisableTappedPropertyChanged(bool oldValue, bool newValue)
        {
            if (oldValue == newValue) { return; }

            LinkTitleId.Opacity = newValue ? GRAY_OUT_OPACITY : 1;
            LinkIconId.Opacity = newValue ? GRAY_OUT_OPACITY : 1;
        }
    }
}

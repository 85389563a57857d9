/*
 * Shows a status title and a status value in two labels, copying each changed bindable property
 * from the base menu item onto the matching label and skipping the update when the old and new
 * values are equal.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.MenuItems
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusMenu : AbsMenuItem
    {
        public StatusMenu() : base(false)
        {
            InitializeComponent();

            StatusTitleId.LineHeight = 0;
        }

        protected override void DoTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null old value makes the null-conditional Equals give null, which is not true, so
            // the first title is still shown; old "Ready" and new "Ready" return early. A
            // non-string value makes the cast throw.
            if( ((string)oldValue)?.Equals( (string)newValue ) == true )
            {
                return;
            }

            StatusTitleId.Text = (string)newValue;
        }

        protected override void DoValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (((string)oldValue)?.Equals((string)newValue) == true)
            {
                return;
            }

            StatusValueId.Text = (string)newValue;
        }

        /// <summary>
        /// Equal colors return early, so TextColor is assigned only when the color differs.
        /// </summary>
        protected override void DoValueColorPropertyChanged(Color oldValue, Color newValue)
        {
            if (oldValue == newValue)
            {
                return;
            }

            StatusValueId.TextColor = newValue;
        }

        protected override void DoValueFontStylePropertyChanged(Controls.CustomLabel.FONT_STYLE oldValue, Controls.CustomLabel.FONT_STYLE newValue)
        {
            if (oldValue == newValue)
            {
                return;
            }

            StatusValueId.FontStyle = newValue;
        }
    }
}

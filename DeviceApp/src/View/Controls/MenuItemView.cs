/*
 * A StackLayout with a bindable background color that defaults to opaque white, a plain gray-out
 * flag, and a Tapped event.
 */
using System;
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class MenuItemView : StackLayout
    {
        public static readonly BindableProperty CustomBackgroundColorProperty = BindableProperty.Create("CustomBackgroundColor", typeof(Color), typeof(MenuItemView), new Color(1, 1, 1, 1));

        public Color CustomBackgroundColor
        {
            get { return (Color)GetValue(CustomBackgroundColorProperty); }
            set { SetValue(CustomBackgroundColorProperty, value); }
        }
        
        public bool IsGrayOut;

        public event EventHandler Tapped;

        /// <summary>
        /// Tapped is raised only from this method, with empty event args; nothing happens if no
        /// handler is attached.
        /// </summary>
        public void OnLongPress()
        {
            Tapped?.Invoke(this, new EventArgs());
        }
    }
}

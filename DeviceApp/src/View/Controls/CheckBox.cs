/*
 * Image-based check box that toggles Checked on tap, swaps between two image files, and raises
 * CheckedChanged after each change of Checked. Checked binds two-way by default, so a tap writes
 * back to a bound source.
 */
using System;
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class CheckBox : ContentView
    {
        private const string CheckedImage = "p0027_box.png";
        private const string UncheckedImage = "p0026_box.png";

        private Image image;

        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(
         propertyName: "Checked",
         returnType: typeof(bool),
         declaringType: typeof(CheckBox),
         defaultValue: false,
         defaultBindingMode: BindingMode.TwoWay,
         propertyChanged: (bindable, oldValue, newValue) =>
         {
             // This callback runs for taps and for code or binding writes alike, so CheckedChanged
             // fires in every case, after the image has been updated.
             var checkBox = (CheckBox)bindable;
             checkBox.image.Source = (bool)newValue ? CheckedImage : UncheckedImage;
             checkBox.CheckedChanged?.Invoke(checkBox, EventArgs.Empty);
         });

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }

        /// <summary>
        /// A separate bindable IsEnabled declared on this class. Only the tap handler reads it, so
        /// false blocks taps but code can still set Checked.
        /// </summary>
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(
            propertyName: "IsEnabled",
            returnType: typeof(bool),
            declaringType: typeof(CheckBox),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: null);

        public virtual bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public event EventHandler CheckedChanged;

        public CheckBox()
        {
            // Starts unchecked to match the false default of Checked, since the default value does
            // not run the change callback.
            this.image = new Image()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = UncheckedImage
            };

            this.Content = this.image;
            this.BackgroundColor = Color.Transparent;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => {
                if (this.IsEnabled)
                {
                    this.Checked = !this.Checked;
                }
            };
            this.GestureRecognizers.Add(tap);
        }
    }
}

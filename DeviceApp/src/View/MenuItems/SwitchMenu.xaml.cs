/*
 * Menu row with a title and a switch. The bindable IsToggled pushes its value down to the switch.
 * Switch toggles run the Command with the event args and then raise Toggled. Graying out dims both
 * parts and disables the switch.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.View.Controls;

namespace DeviceApp.View.MenuItems {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SwitchMenu : AbsMenuItem {

        public event EventHandler<ToggledEventArgs> Toggled;

        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(
            propertyName: "IsToggled",
            returnType: typeof(bool),
            declaringType: typeof(SwitchMenu),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: IsToggledPropertyChanged);

        /// <summary>
        /// This also runs when IsToggled is set in code, because setting the Switch's IsToggled
        /// raises its Toggled event.
        /// </summary>
        private void SwitchId_Toggled(object sender, ToggledEventArgs e) {
            Command?.Execute(e);
            Toggled?.Invoke(sender, e);
        }

        public bool IsToggled {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        private static void IsToggledPropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            // Equal values are skipped, so the switch is not set again.
            if ((bool)oldValue == (bool)newValue) return;
            ((SwitchMenu)bindable).SwitchId.IsToggled = (bool)newValue;
        }


        public SwitchMenu(): base(false) {
			InitializeComponent();

            // Subscribes only after InitializeComponent, because SwitchId exists only from that
            // point.
            SwitchId.Toggled += SwitchId_Toggled;

            TitleId.LineHeight = 0;
        }

        protected override void DoTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            // A null old title never counts as equal, so the first title is always applied.
            if (((String)oldValue)?.Equals((String)newValue) == true) return;
            TitleId.Text = (String)newValue;
        }


        protected override void DoIsGrayOutPropertyChanged(bool oldValue, bool newValue) {
            if (oldValue == newValue) return;
            // Graying out gives the title and the switch the same reduced opacity and disables the
            // switch. Clearing it restores full opacity and input.
            TitleId.Opacity = (newValue == true) ? 0.30196078431372547 : 1;
            SwitchId.Opacity = (newValue == true) ? 0.30196078431372547 : 1;
            SwitchId.IsEnabled = !newValue;
        }
    }
}

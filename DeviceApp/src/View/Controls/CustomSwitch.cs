/*
 * Extends the Xamarin.Forms Switch with three bindable color properties, a bindable command and
 * its own IsOn flag. A change to IsOn's value runs a static callback, which forwards to the
 * instance; that then executes Command and raises SwtichChanged, in that order. IsOn is stored
 * apart from the base IsToggled, and this class does not link the two.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class CustomSwitch : Switch
    {
        /// <summary>
        /// The color properties only store values; each defaults to Color.Default with one-way
        /// binding, so they can be set from bindings or styles.
        /// </summary>
        public static readonly BindableProperty SwitchOffColorProperty = BindableProperty.Create("SwitchOffColor", typeof(Color), typeof(CustomSwitch), Color.Default, BindingMode.OneWay, null, null, null, null, null);
        public static readonly BindableProperty SwitchOnColorProperty = BindableProperty.Create("SwitchOnColor", typeof(Color), typeof(CustomSwitch), Color.Default, BindingMode.OneWay, null, null, null, null, null);
        public static readonly BindableProperty SwitchThumbColorProperty = BindableProperty.Create("SwitchThumbColor", typeof(Color), typeof(CustomSwitch), Color.Default, BindingMode.OneWay, null, null, null, null, null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(CustomSwitch), null, BindingMode.OneWay, null, null, null, null, null);
        /// <summary>
        /// IsOn defaults to false, and each change of its value is routed to OnSwitchChanged.
        /// </summary>
        public static readonly BindableProperty IsOnProperty = BindableProperty.Create("IsOn", typeof(bool), typeof(CustomSwitch), false, propertyChanged:OnSwitchChanged);

        public CustomSwitch()
            : base()
        {
            // Places the switch 5 units from its left neighbour.
            Margin = new Thickness(5, 0, 0, 0);
        }

        public Color SwitchOffColor
        {
            get { return (Color)GetValue(SwitchOffColorProperty); }
            set { SetValue(SwitchOffColorProperty, value); }
        }
        public Color SwitchOnColor
        {
            get { return (Color)GetValue(SwitchOnColorProperty); }
            set { SetValue(SwitchOnColorProperty, value); }
        }
        public Color SwitchThumbColor
        {
            get { return (Color)GetValue(SwitchThumbColorProperty); }
            set { SetValue(SwitchThumbColorProperty, value); }
        }
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Static callback required by BindableProperty; it casts the sender back to CustomSwitch.
        /// If the old and new values are equal it returns early, so neither the command nor the
        /// event fires.
        /// </summary>
        private static void OnSwitchChanged(BindableObject bindable, object oldValue, object newValue)
        {
                var control = (CustomSwitch)bindable;
            if ((bool)oldValue == (bool)newValue)
            {
                return;
            }
            control.OnSwtichChanged();
        }

        public Boolean IsOn
        {
            get { return (Boolean)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        public event EventHandler SwtichChanged;

        private void OnSwtichChanged()
        {
            if (Command != null)
            {
                // Execute receives null, so handlers cannot rely on a parameter; CanExecute is not
                // checked first.
                Command.Execute(null);
            }

            // Raised after the command runs, with empty event args.
            SwtichChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

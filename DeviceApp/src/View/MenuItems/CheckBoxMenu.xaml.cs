/*
 * Menu row with a title and a check box that can sit on the left or the right. IsRight picks which
 * of two check box controls is visible, and Checked copies its value into both so they stay in
 * step. A toggle from either control runs the item's Command and raises CheckedChanged. Both
 * controls feed one handler, so the visible side does not change how a toggle is reported.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.MenuItems
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckBoxMenu : AbsMenuItem
    {
        public static readonly BindableProperty IsRightProperty =
            BindableProperty.Create(nameof(IsRight), typeof(Boolean), typeof(CheckBoxMenu), false, BindingMode.TwoWay,
                                    null, IsRightPropertyChanged);
        public bool IsRight
        {
            get { return (bool)GetValue(IsRightProperty); }
            set { SetValue(IsRightProperty, value); }
        }
        private static void IsRightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Returns early when the value did not change, so visibility is only touched on a real
            // switch.
            if ((bool)oldValue == (bool)newValue)
                return;

            var element = (CheckBoxMenu)bindable;
            // True shows RightCheckBoxId and the SpaceView spacer and hides CheckBoxId; false does
            // the reverse, so exactly one check box is visible at a time.
            element.RightCheckBoxId.IsVisible = (bool)newValue;
            element.SpaceView.IsVisible = (bool)newValue;
            element.CheckBoxId.IsVisible = !((bool)newValue);
        }
        public static readonly BindableProperty CheckedProperty = 
            BindableProperty.Create(nameof(Checked), typeof(Boolean), typeof(CheckBoxMenu), false, BindingMode.TwoWay, 
                                     null, CheckedPropertyChanged);
        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }
        private static void CheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool)oldValue == (bool)newValue)
                return;

            var element = (CheckBoxMenu)bindable;
            // Both controls get the value, including the hidden one, so a later switch of IsRight
            // shows the same state.
            element.CheckBoxId.Checked = (bool)newValue;
            element.RightCheckBoxId.Checked = (bool)newValue;
        }

        /**
         * ========================================================================================
         * Property
         * ========================================================================================
         */
        public event EventHandler CheckedChanged;

        /**
         * ========================================================================================
         * Event
         * ========================================================================================
         */
        private void CheckBoxId_CheckedChanged(object sender, EventArgs e)
        {
            // The Command receives the EventArgs as its parameter, and CheckedChanged is raised
            // with the control that toggled as sender rather than this menu item.
            this.Command?.Execute(e);
            this.CheckedChanged?.Invoke(sender, e);
        }

        /**
         * ========================================================================================
         * Constructor
         * ========================================================================================
         */
        public CheckBoxMenu() : base(false)
        {
            InitializeComponent();
            // Both check boxes share one handler, so listeners get the same Command call and event
            // whichever side is shown.
            this.CheckBoxId.CheckedChanged += CheckBoxId_CheckedChanged;
            this.RightCheckBoxId.CheckedChanged += CheckBoxId_CheckedChanged;

            this.TitleId.LineHeight = 0;
        }
        protected override void DoTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null old title never counts as equal, so the label is written even when the first
            // value arrives.
            if (((String)oldValue)?.Equals((String)newValue) ?? false)
                return;

            this.TitleId.Text = (String)newValue;
        }
    }
}

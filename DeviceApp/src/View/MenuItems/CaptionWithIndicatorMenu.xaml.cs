/*
 * Menu row that shows a caption and a busy indicator: the bindable IsIndicatorRunning flag is
 * pushed straight into the indicator, and the inherited value-change hook copies the new string
 * into the caption label.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.MenuItems
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptionWithIndicatorMenu : AbsMenuItem
    {
        public static readonly BindableProperty IsIndicatorRunningProperty =
            BindableProperty.Create(nameof(IsIndicatorRunning), typeof(Boolean), typeof(CaptionWithIndicatorMenu),
                                     false, BindingMode.TwoWay, null, IsIndicatorRunningPropertyChanged
                                     );
        public bool IsIndicatorRunning
        {
            get { return (bool)GetValue(IsIndicatorRunningProperty); }
            set { SetValue(IsIndicatorRunningProperty, value); }
        }
        /// <summary>
        /// Runs after the stored value changes and forwards it to IndicatorId, so setting or
        /// binding IsIndicatorRunning starts or stops the indicator.
        /// </summary>
        private static void IsIndicatorRunningPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CaptionWithIndicatorMenu)bindable).IndicatorId.IsRunning = (bool)newValue;
        }

        /**
         * ========================================================================================
         * Constructor
         * ========================================================================================
         */
        public CaptionWithIndicatorMenu() : base(false)
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates CaptionId from the XAML.
            this.CaptionId.LineHeight = 0;
        }

        protected override void DoValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Equal old and new strings skip the update; a null old value yields null from ?. and
            // then false from ??, so the caption is still set, e.g. going from null to "Ready".
            if (((String)oldValue)?.Equals((String)newValue) ?? false)
                return;

            this.CaptionId.Text = (String)newValue;
        }
    }
}

/*
 * Displays the row's Value as the text of the XAML-defined CaptionId label, as an AbsMenuItem
 * built with tapping turned off and a free height. CenterText and IsSingleLine change the label's
 * alignment and line height, and the base class's Value hook copies new text into the label.
 */
using DeviceApp.View.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.MenuItems
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CaptionMenu : AbsMenuItem
	{
		//================================================================================
		// Property
		//================================================================================
        public static readonly BindableProperty CenterTextProperty = BindableProperty.Create(
            "CenterText", typeof(bool), typeof(CaptionMenu), false, BindingMode.TwoWay, null, CenterTextPropertyChanged);
        public bool CenterText
        {
            get { return ((bool)GetValue(CenterTextProperty)); }
            set { SetValue(CenterTextProperty, value); }
        }
        /// <summary>
        /// Sets the label's text alignment to center when CenterText changes; the handler does not
        /// read newValue.
        /// </summary>
        static void CenterTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CaptionMenu captionMenu = (CaptionMenu)bindable;
            captionMenu.CaptionId.HorizontalTextAlignment = TextAlignment.Center;
        }

        public static readonly BindableProperty IsSingleLineProperty = BindableProperty.Create(
            "IsSingleLine", typeof(bool), typeof(CaptionMenu), false, BindingMode.TwoWay, null, IsSingleLinePropertyChanged);
        public bool IsSingleLine
        {
            get { return ((bool)GetValue(IsSingleLineProperty)); }
            set { SetValue(IsSingleLineProperty, value); }
        }
        static void IsSingleLinePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CaptionMenu captionMenu = (CaptionMenu)bindable;
            // Only applies on iOS; on other platforms the line height stays at the value set in
            // the constructor.
            if (newValue != null && Device.RuntimePlatform == Device.iOS)
            {
                // true gives a LineHeight of 0 and false gives 10.
                captionMenu.CaptionId.LineHeight = ((bool)newValue == true) ? 0 : 10;
            }
        }

		//================================================================================
		// Function
		//================================================================================
		/// <summary>
		/// Constructor.
		/// </summary>
		public CaptionMenu() : base(false, false)
		{
			// InitializeComponent creates CaptionId, so it must run before the label is used on
			// the next line.
			InitializeComponent();

			// Applies the line height on every platform when the row is created; IsSingleLine is
			// still its default false here, so the value is 10.
			CaptionId.LineHeight = IsSingleLine ? 0 : 10;
		}

		protected override void DoValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
            // Skips the write only when the old value is non-null and equal to the new one; for
            // example, null to "A" writes the text, while "A" to "A" does nothing.
            if((((string)oldValue) != null) && ((string)oldValue).Equals((string)newValue))
            {
                return;
            }
            CaptionId.Text = (string)newValue;
		}
	}
}

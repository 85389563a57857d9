using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts.DataFieldLayoutNumericalParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C3R4Cell : NumericalView
    {
        public C3R4Cell()
        {
            InitializeComponent();
        }

        public override void SetHeader(CacheDataProvider.LABEL_PATTERN pattern)
        {
            // Only PATTERN1 gets the simple header; every other pattern falls through to the
            // full header. Exactly one header is visible after each call, since both start hidden
            // in the XAML.
            if (pattern == CacheDataProvider.LABEL_PATTERN.PATTERN1)
            {
                // The header text is copied here; later HeaderText changes still reach it through
                // the XAML binding.
                this.SimpleHeader.LabelText = this.HeaderText;
                // Option, sub and unit parts are cleared because those values have their own
                // labels in the cell.
                this.SimpleHeader.OptionLabelText = string.Empty;
                this.SimpleHeader.SubLabelText = string.Empty;
                this.SimpleHeader.UnitText = string.Empty;
                this.SimpleHeader.IsVisible = true;
                this.Header.IsVisible = false;
            }
            else
            {
                this.Header.LabelText = this.HeaderText;
                this.Header.OptionLabelText = string.Empty;
                this.Header.SubLabelText = string.Empty;
                this.Header.UnitText = string.Empty;
                this.SimpleHeader.IsVisible = false;
                this.Header.IsVisible = true;
            }
        }
    }
}

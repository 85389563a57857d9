using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts.DataFieldLayoutNumericalParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C4R4Cell : NumericalView
    {
        public C4R4Cell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows exactly one of the two headers, both positioned at the top-left origin.
        /// PATTERN1 selects the simple header; every other pattern uses the detailed one. Both
        /// start hidden in XAML, so nothing shows until this runs.
        /// </summary>
        public override void SetHeader(CacheDataProvider.LABEL_PATTERN pattern)
        {
            if (pattern == CacheDataProvider.LABEL_PATTERN.PATTERN1)
            {
                SimpleHeader.LabelText = HeaderText;
                // Clears the extra header texts so only HeaderText appears.
                SimpleHeader.OptionLabelText = string.Empty;
                SimpleHeader.SubLabelText = string.Empty;
                SimpleHeader.UnitText = string.Empty;
                SimpleHeader.IsVisible = true;
                Header.IsVisible = false;
            }
            else
            {
                Header.LabelText = HeaderText;
                Header.OptionLabelText = string.Empty;
                Header.SubLabelText = string.Empty;
                Header.UnitText = string.Empty;
                // Hide the other header, since both share the same top-left position.
                SimpleHeader.IsVisible = false;
                Header.IsVisible = true;
            }
        }
    }
}

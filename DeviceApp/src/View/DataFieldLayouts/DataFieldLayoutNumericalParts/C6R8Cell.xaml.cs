using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts.DataFieldLayoutNumericalParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C6R8Cell : NumericalView
    {
        public C6R8Cell()
        {
            InitializeComponent();
        }

        public override void SetHeader(CacheDataProvider.LABEL_PATTERN pattern)
        {
            // Only PATTERN1 selects the simple header; every other pattern falls through to the
            // compound header, and both headers start hidden in the XAML, so nothing shows until
            // this runs.
            if (pattern == CacheDataProvider.LABEL_PATTERN.PATTERN1)
            {
                // Setting LabelText here replaces its XAML binding to HeaderText with a fixed copy
                // of the current value.
                SimpleHeader.LabelText = HeaderText;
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

                // Hide one and show the other, since both sit at the same position.
                SimpleHeader.IsVisible = false;
                Header.IsVisible = true;
            }
        }
    }
}

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts.DataFieldLayoutGraphicalParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C6R8Cell : GraphicalView
    {
        public C6R8Cell()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Shows exactly one of the two headers. PATTERN1 uses the larger simple header, and any
        /// other pattern uses the compound header. Both take HeaderText with empty sub-label and
        /// unit text.
        /// </summary>
        public override void SetHeader(CacheDataProvider.LABEL_PATTERN pattern)
        {

            if (pattern == CacheDataProvider.LABEL_PATTERN.PATTERN1)
            {
                this.SimpleHeader.LabelText = this.HeaderText;
                this.SimpleHeader.SubLabelText = string.Empty;
                this.SimpleHeader.UnitText = string.Empty;
                this.SimpleHeader.IsVisible = true;
                this.Header.IsVisible = false;
            }
            else
            {
                this.Header.LabelText = this.HeaderText;
                this.Header.SubLabelText = string.Empty;
                this.Header.UnitText = string.Empty;
                this.SimpleHeader.IsVisible = false;
                this.Header.IsVisible = true;
            }
            return;
        }
    }
}

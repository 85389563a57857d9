/*
 * Numerical data-field cell whose markup holds two header views, a simple one and a compound one.
 * SetHeader copies the cell's label, option label, sub-label and unit text into whichever header
 * the label pattern picks, then toggles visibility so only that header shows.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CacheDataProvider;

namespace DeviceApp.View.DataFieldLayouts.DataFieldLayoutNumericalParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C2R2Cell:NumericalView
    {
        public C2R2Cell()
        {
            // Builds the element tree from the compiled XAML, so SimpleHeader and Header exist
            // before SetHeader uses them.
            InitializeComponent();
        }

        /// <summary>
        /// Exactly one of the two headers is visible afterwards; PATTERN1 selects the simple
        /// header, every other pattern the compound one.
        /// </summary>
        public override void SetHeader(LABEL_PATTERN pattern)
        {
            if(pattern == LABEL_PATTERN.PATTERN1)
            {
                SimpleHeader.LabelText = HeaderText;
                SimpleHeader.OptionLabelText = OptionLabel;
                SimpleHeader.SubLabelText = SubLabel;
                SimpleHeader.UnitText = Unit;
                this.SimpleHeader.IsVisible = true;
                this.Header.IsVisible = false;
            }
            else
            {
                Header.LabelText = HeaderText;
                Header.OptionLabelText = OptionLabel;
                Header.SubLabelText = SubLabel;
                Header.UnitText = Unit;
                this.SimpleHeader.IsVisible = false;
                this.Header.IsVisible = true;
            }
        }
    }
}

/*
 * Code-behind for a graphical cell whose header is one of two XAML-declared controls, switched by
 * label pattern once the constructor has built them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts.DataFieldLayoutGraphicalParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C3R4Cell : GraphicalView
    {
        public C3R4Cell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exactly one header stays visible: PATTERN1 shows HeaderText on SimpleHeader, and any
        /// other pattern shows it on Header. Sub-label and unit are blanked, and the hidden header
        /// keeps its earlier texts.
        /// </summary>
        public override void SetHeader(CacheDataProvider.LABEL_PATTERN pattern)
        {
            //ヘッダーテキスト切替
            if (pattern == CacheDataProvider.LABEL_PATTERN.PATTERN1)
            {
                SimpleHeader.LabelText = HeaderText;
                SimpleHeader.SubLabelText = string.Empty;
                SimpleHeader.UnitText = string.Empty;
                SimpleHeader.IsVisible = true;
                Header.IsVisible = false;
            }
            else
            {
                Header.LabelText = HeaderText;
                Header.SubLabelText = string.Empty;
                Header.UnitText = string.Empty;
                SimpleHeader.IsVisible = false;
                Header.IsVisible = true;
            }
        }
    }
}

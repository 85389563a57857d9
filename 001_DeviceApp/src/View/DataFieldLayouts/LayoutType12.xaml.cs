using System.Collections.Generic;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutType12 : LayoutTypeBase
    {
        public LayoutType12()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The seven cells in CellId order, matching Parts[0] to Parts[6]; id7 is the wide bottom
        /// cell.
        /// </summary>
        public override List<DataFieldLayoutCell> Cells => new List<DataFieldLayoutCell>()
        {
            id1, id2, id3, id4, id5, id6, id7
        };
    }
}

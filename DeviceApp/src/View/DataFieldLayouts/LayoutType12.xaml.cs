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
        /// The nine cells in CellId order, matching Parts[0] to Parts[8]: three rows of halves, then
        /// a row of thirds (C034 lists layouts 12 and 13 as the nine-cell patterns).
        /// </summary>
        public override List<DataFieldLayoutCell> Cells => new List<DataFieldLayoutCell>()
        {
            id1, id2, id3, id4, id5, id6, id7, id8, id9
        };
    }
}

/*
 * Compiled XAML layout that overrides Cells to give the base type its six named cells in a fixed
 * order.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutType07 : LayoutTypeBase
    {
        public LayoutType07()
        {
            // Assigns the id1–id6 fields from the XAML, which Cells reads.
            InitializeComponent();
        }

        public override List<DataFieldLayoutCell> Cells
        {
            get
            {
                // Builds a new list on every read, ordered id1 through id6.
                return new List<DataFieldLayoutCell>()
                {
                    id1,
                    id2,
                    id3,
                    id4,
                    id5,
                    id6
                };
            }
        }
    }
}

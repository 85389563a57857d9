/*
 * Backs a compiled XAML layout whose Cells property returns its eleven cell fields, id1 through
 * id11, as a list in that order.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutType16 : LayoutTypeBase
    {
        public LayoutType16()
        {
            // Must run before Cells is read, since it sets the fields that list contains.
            InitializeComponent();
        }

        public override List<DataFieldLayoutCell> Cells
        {
            get
            {
                // Each get builds a new list.
                return new List<DataFieldLayoutCell>
                {
                    id1,
                    id2,
                    id3,
                    id4,
                    id5,
                    id6,
                    id7,
                    id8,
                    id9,
                    id10,
                    id11,
                };
            }
        }
    }
}

/*
 * Code-behind for a compiled XAML layout that hands its seven named cells to callers through the
 * overridden Cells property.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutType08 : LayoutTypeBase
    {
        public LayoutType08()
        {
            // Creates the XAML-named cells; reading Cells before this runs would yield null
            // entries.
            InitializeComponent();
        }

        public override List<DataFieldLayoutCell> Cells
        {
            get
            {
                // Each read builds a new list, with cells always in order id1 through id7.
                return new List<DataFieldLayoutCell>()
                {
                    id1, id2, id3, id4, id5, id6, id7
                };
            }
        }
    }
}

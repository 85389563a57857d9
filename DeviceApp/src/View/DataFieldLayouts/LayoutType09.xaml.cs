/*
 * Code-behind for a XAML layout that hands its seven named cells, id1 to id7 in that order, to
 * callers through the overridden Cells property.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutType09 : LayoutTypeBase
    {
        public LayoutType09()
        {
            InitializeComponent();
        }


        public override List<DataFieldLayoutCell> Cells {
            get {
                // Builds a new list on each read, so callers that change the list do not change
                // the layout.
                return new List<DataFieldLayoutCell> {
                        id1, id2,
                        id3, id4, id5,
                        id6, id7
                    };
            }
        }

    }
}

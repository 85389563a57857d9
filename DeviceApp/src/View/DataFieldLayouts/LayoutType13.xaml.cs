/*
 * Code-behind for a XAML data-field layout that loads its compiled markup and overrides Cells with
 * the layout's cells.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutType13 : LayoutTypeBase
    {
        public LayoutType13()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each access builds a new list holding the nine cells in the order id1 through id9.
        /// </summary>
        public override List<DataFieldLayoutCell> Cells => new List<DataFieldLayoutCell>()
        {
            id1, id2, id3, id4, id5, id6, id7, id8, id9
        };
    }
}

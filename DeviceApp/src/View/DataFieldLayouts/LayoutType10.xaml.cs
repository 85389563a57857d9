/*
 * Data field layout that loads its XAML view and exposes its eight cells, in a fixed order,
 * through the overridden Cells list.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutType10 : LayoutTypeBase
    {
        public LayoutType10() => InitializeComponent();

        /// <summary>
        /// Builds a new list on every read, ordered id1 to id8; entries are null if read before
        /// InitializeComponent runs.
        /// </summary>
        public override List<DataFieldLayoutCell> Cells =>
            new List<DataFieldLayoutCell>() { id1, id2, id3, id4, id5, id6, id7, id8 };
    }
}

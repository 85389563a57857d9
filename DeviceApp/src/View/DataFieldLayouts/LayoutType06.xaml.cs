/*
 * Gives a XAML-compiled layout six cells, listed in fixed order for its base type.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DeviceApp.View.DataFieldLayouts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutType06 : LayoutTypeBase
    {
        /// <summary>
        /// Each read builds a new list, so callers can change it without touching the layout.
        /// </summary>
        public override List<DataFieldLayoutCell> Cells => new List<DataFieldLayoutCell> { id1, id2, id3, id4, id5, id6 };

        public LayoutType06()
        {
            InitializeComponent();
        }

    }
}

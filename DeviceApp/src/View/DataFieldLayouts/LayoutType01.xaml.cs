/*
 * Gives the base layout type this XAML-compiled layout's three cells, id1, id2 and id3, in that
 * order.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class LayoutType01 : LayoutTypeBase
    {		
		public LayoutType01 ()
		{
            InitializeComponent();
        }

        override public List<DataFieldLayoutCell> Cells
        {
            get
            {
                // Each read builds a new list, so changing the returned list leaves the layout's
                // cells untouched.
                return new List<DataFieldLayoutCell>() { id1, id2, id3 };
            }
        }
    }
}

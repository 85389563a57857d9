/*
 * Exposes the eight named cells of a data-field layout, defined in the paired XAML, to the shared
 * layout base type.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutType11 : LayoutTypeBase
    {
        public LayoutType11()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a fresh list on each read, in fixed order id1 through id8; those fields stay null
        /// until InitializeComponent runs.
        /// </summary>
        public override List<DataFieldLayoutCell> Cells 
        {
            get { return new List<DataFieldLayoutCell>() { id1, id2, id3, id4, 
                                                           id5, id6, id7, id8}; }
        }


    }
}

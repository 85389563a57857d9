/*
 * Defines a compiled XAML layout whose Cells override gives its ten data field cells, id1 through
 * id10, to the LayoutTypeBase contract in a fixed order.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutType15 : LayoutTypeBase
    {
        public LayoutType15()
        {
            InitializeComponent();
        }

        public override System.Collections.Generic.List<DataFieldLayoutCell> Cells
        {
            get
            {
                // Each read builds a new list, so a caller that adds or removes entries changes
                // only its own copy and not the layout.
                return new System.Collections.Generic.List<DataFieldLayoutCell>()
                {
                    this.id1,
                    this.id2,
                    this.id3,
                    this.id4,
                    this.id5,
                    this.id6,
                    this.id7,
                    this.id8,
                    this.id9,
                    this.id10,
                };
            }
        }
    }
}

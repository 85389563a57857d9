/*
 * Exposes the ten cells declared in this layout's XAML to the base layout type, in a fixed order,
 * through the Cells override.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutType14 : LayoutTypeBase
    {
        public LayoutType14()
        {
            // Sets the id1 to id10 fields from the XAML, so Cells lists them only after this runs.
            InitializeComponent();
        }

        public override System.Collections.Generic.List<DataFieldLayoutCell> Cells
        {
            get
            {
                // Builds a new list on each read, so callers changing it leave the layout
                // untouched.
                var result = new System.Collections.Generic.List<DataFieldLayoutCell>()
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
                };
                return result;
            }
        }
    }
}

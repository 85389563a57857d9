/*
 * Defines a data-field layout compiled from XAML that reports its five cells, id1 through id5, in
 * that fixed order through the overridden Cells property.
 */
namespace DeviceApp.View.DataFieldLayouts {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LayoutType04 : DeviceApp.View.DataFieldLayouts.LayoutTypeBase {
        public LayoutType04() {
            // This must run before Cells is read, since it sets id1 to id5.
            this.InitializeComponent();
        }

        public override global::System.Collections.Generic.List<DeviceApp.View.DataFieldLayouts.DataFieldLayoutCell> Cells {
            get {
                // Each read builds a new list, so a caller changing the list does not change the
                // layout.
                return new System.Collections.Generic.List<DataFieldLayoutCell>
                {
                    id1,
                    id2,
                    id3,
                    id4,
                    id5,
                };
            }
        }
    }
}

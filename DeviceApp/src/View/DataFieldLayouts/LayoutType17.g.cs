#pragma warning disable 1591

namespace DeviceApp.View.DataFieldLayouts {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LayoutType17 : DeviceApp.View.DataFieldLayouts.LayoutTypeBase {
        
        public LayoutType17() {
            this.InitializeComponent();
        }
        
        public override global::System.Collections.Generic.List<DeviceApp.View.DataFieldLayouts.DataFieldLayoutCell> Cells => new System.Collections.Generic.List<DeviceApp.View.DataFieldLayouts.DataFieldLayoutCell>() { id1, id2, id3, id4, id5, id6, id7, id8, id9, id10, id11, id12, id13, id14, id15 };
    }
}
#pragma warning restore 1591

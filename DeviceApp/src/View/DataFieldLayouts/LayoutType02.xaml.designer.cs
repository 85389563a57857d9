namespace DeviceApp.View.DataFieldLayouts {
    using System.Collections.Generic;
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LayoutType02 : DeviceApp.View.DataFieldLayouts.LayoutTypeBase {
        
        public LayoutType02() {
            InitializeComponent();
        }
        
        public override List<DeviceApp.View.DataFieldLayouts.DataFieldLayoutCell> Cells {
            get {
                return new List<DeviceApp.View.DataFieldLayouts.DataFieldLayoutCell>() { id1, id2, id3, id4 };
            }
        }
    }
}

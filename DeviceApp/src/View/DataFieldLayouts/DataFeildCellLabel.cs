/*
 * Label subclass that adds no behavior of its own to the base Label.
 */
using Xamarin.Forms;

namespace DeviceApp.View.DataFieldLayouts {
    public class DataFeildCellLabel : Label {


        public DataFeildCellLabel(): base() {
        }
    }
}

/*
 * A ViewCell subclass with an empty constructor and no added members.
 */
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class MyViewCell : ViewCell
    {
        public MyViewCell()
        {
        }
    }
}

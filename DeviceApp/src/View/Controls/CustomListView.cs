/*
 * ListView that carries a string item list and a sort listener as plain public fields.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class CustomListView: ListView
    {
        public IList<string> ListItem;
        public ITableViewSortListener Listener;
    }
}

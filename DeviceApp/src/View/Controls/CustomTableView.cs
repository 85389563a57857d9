/*
 * Extends TableView with two plain public fields, a sort listener and a list of string items;
 * neither is a bindable property.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class CustomTableView : TableView
    {
        public ITableViewSortListener SortListener;
        public IList<String> Items;

        public CustomTableView()
    : base()
        {

        }
    }
}

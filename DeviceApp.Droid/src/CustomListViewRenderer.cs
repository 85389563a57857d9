/*
 * Shows CustomListView as a DraggableListView whose rows are the element's strings, each with a
 * numbered priority prefix. The renderer creates the native list once and installs a fresh adapter
 * on each element change. The adapter swaps items as a row is dragged and hides the row being
 * moved.
 */
using Android.Content;
using Android.Widget;
using DeviceApp.View.Controls;
using Xamarin.Forms.Platform.Android;
using System.Collections.Generic;
using System;
using DeviceApp.Droid.Common;
using DeviceApp.Resource;

[assembly: Xamarin.Forms.ExportRenderer(typeof(DeviceApp.View.Controls.CustomListView), typeof(DeviceApp.Droid.CustomListViewRenderer))]
namespace DeviceApp.Droid
{
    class CustomListViewRenderer : Xamarin.Forms.Platform.Android.ViewRenderer<CustomListView, DraggableListView>
    {
        Context CurrentContext;
        public CustomListViewRenderer(Context context) : base(context)
        {
            CurrentContext = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CustomListView> e)
        {
            base.OnElementChanged(e);
            CustomListView element = Element;
            if (element == null)
            {
                return;
            }
            if (Control == null)
            {

                var listView = new DraggableListView(CurrentContext, element.Listener);
        
                SetNativeControl(listView);
            }

            // The adapter gets a copy of ListItem, so swaps reorder the copy, not the element's
            // list.
            var list = new List<string>(element.ListItem);
            Control.Adapter = new DraggableListAdapter(CurrentContext, list);
        }
    }

    class DraggableListAdapter : BaseAdapter, IDraggableListAdapter
    {
        Context context;
        public List<string> Items { get; set; }
        /// <summary>
        /// Position of the row being dragged, which is drawn invisible. int.MinValue matches no
        /// row.
        /// </summary>
        public int mMobileCellPosition { get; set; }

        public DraggableListAdapter(Context context, List<string> items)
        {
            Items = items;
            this.context = context;
            mMobileCellPosition = int.MinValue;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return Items[position];
        }

        public override long GetItemId(int position)
        {
            // Ids are positions, so they follow the rows, not the items.
            return position;
        }

        public List<string> GetItems()
        {
            return Items;
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = Android.Views.View.Inflate(context, Resource.Layout.view_cell_custom_listview, null);
            }

            TextView txt = view.FindViewById<TextView>(Resource.Id.textView);
            txt.Typeface = Utility.ToTypeface(CustomLabel.FONT_STYLE.Bold);
            if (txt != null)
            {
                // Rows are numbered from 1. Position 0 holding "A" shows the Priority text, then
                // "1", two spaces and "A".
                txt.Text = AppResources.Priority + (position + 1).ToString() + "  " + Items[position];
            }

            view.Visibility = mMobileCellPosition == position ? Android.Views.ViewStates.Invisible : Android.Views.ViewStates.Visible;
            // Resets any vertical offset a recycled view may carry.
            view.TranslationY = 0;

            return view;
        }

        public override int Count => Items.Count;

        /// <summary>
        /// Swaps two entries and marks indexTwo as the moving row. For example, SwapItems(2, 3)
        /// puts the dragged text at row 3 and hides row 3 on refresh.
        /// </summary>
        public void SwapItems(int indexOne, int indexTwo)
        {
            string temp = Items[indexOne];
            Items[indexOne] = Items[indexTwo];
            Items[indexTwo] = temp;
            mMobileCellPosition = indexTwo;

            this.NotifyDataSetChanged();
        }
    }
}

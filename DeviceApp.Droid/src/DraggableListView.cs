using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using DeviceApp.View;

namespace DeviceApp.Droid
{
    /// <summary>
    /// List whose rows are reordered by dragging: a long press lifts a row, moving it swaps it with
    /// the row under the finger, and lifting the finger reports the new order to the listener.
    /// </summary>
    class DraggableListView : ListView
    {
        private readonly ITableViewSortListener listener;
        /// <summary>
        /// Picture of the lifted row, drawn under the finger; null while nothing is dragged.
        /// </summary>
        private Bitmap hover;
        private int hoverTop;
        private int touchOffset;
        private int lastY;

        public DraggableListView(Context context, ITableViewSortListener listener) : base(context)
        {
            this.listener = listener;
            ItemLongClick += (sender, e) =>
            {
                hover = Bitmap.CreateBitmap(e.View.Width, e.View.Height, Bitmap.Config.Argb8888);
                e.View.Draw(new Canvas(hover));
                hoverTop = e.View.Top;
                touchOffset = lastY - e.View.Top;
                ((IDraggableListAdapter)Adapter).mMobileCellPosition = e.Position;
                ((BaseAdapter)Adapter).NotifyDataSetChanged();
            };
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            lastY = (int)e.GetY();
            if (hover == null)
            {
                return base.OnTouchEvent(e);
            }
            var adapter = (IDraggableListAdapter)Adapter;
            switch (e.Action)
            {
                case MotionEventActions.Move:
                    hoverTop = lastY - touchOffset;
                    int position = PointToPosition((int)e.GetX(), lastY);
                    if (position != InvalidPosition && position != adapter.mMobileCellPosition)
                    {
                        adapter.SwapItems(adapter.mMobileCellPosition, position);
                    }
                    Invalidate();
                    return true;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    hover = null;
                    adapter.mMobileCellPosition = int.MinValue;
                    ((BaseAdapter)Adapter).NotifyDataSetChanged();
                    listener?.OnSort(((DraggableListAdapter)Adapter).GetItems());
                    break;
            }
            return base.OnTouchEvent(e);
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            base.DispatchDraw(canvas);
            if (hover != null)
            {
                canvas.DrawBitmap(hover, 0, hoverTop, null);
            }
        }
    }
}

/*
 * Renders C005DataFieldPagesView as a LoopViewPager whose pages come from C005ViewPagerAdapter.
 * The adapter converts each item's Forms cell to a native view and caches both per position.
 * Selection flows both ways: a SelectedIndex change on the element moves the pager, and a page the
 * user stays on for 500 ms becomes the only Selected cell and is written back to SelectedIndex. A
 * change to the element's Items either refreshes the Uncheckable flag on the cached cells, for a
 * Move, or drops the cached cells and makes the pager reload.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using DeviceApp.Model.DataField;
using DeviceApp.View;
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidX.ViewPager.Widget;
using Rect = Xamarin.Forms.Rectangle;
using Xamarin.Forms.Internals;
using Android.Widget;
using System.Timers;

[assembly: ExportRenderer(typeof(C005DataFieldPagesView), typeof(DeviceApp.Droid.C005DataFieldRenderer))]
namespace DeviceApp.Droid
{
    internal class C005DataFieldRenderer : ViewRenderer<C005DataFieldPagesView, Android.Views.View>, ViewPager.IOnPageChangeListener
    {
        /// <summary>
        /// Created once together with the native control. It owns the per-position cell cache that
        /// both the selection handler and the collection handler read.
        /// </summary>
        C005ViewPagerAdapter Adapter;
        private readonly Context CurrentContext;
        /// <summary>
        /// Debounce timer for page selection. It is replaced on every OnPageSelected call, so only
        /// the newest one can fire.
        /// </summary>
        private Timer Timer;

        public C005DataFieldRenderer(Context context) : base(context)
        {
            CurrentContext = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<C005DataFieldPagesView> e)
        {
            base.OnElementChanged(e);

            // The pager and adapter are built only while no native control exists; later element
            // changes keep the same pager.
            if (Control == null)
            {
                LoopViewPager viewPager = new LoopViewPager(CurrentContext);
                Adapter = new C005ViewPagerAdapter(Element, CurrentContext);
                viewPager.Adapter = Adapter;
                // The pager starts on the element's SelectedIndex, so the first page shown matches
                // the model.
                viewPager.CurrentItem = Element.SelectedIndex;
                // Registers this renderer for page events. The handler below then casts Items,
                // which must be an ObservableCollection of Page at runtime or the cast throws
                // InvalidCastException.
                viewPager.AddOnPageChangeListener(this);

                ((ObservableCollection<DeviceApp.Model.DataField.Page>)Element.Items).CollectionChanged += (sender, args) =>
                {
                    // A Move keeps the same items, so the cached cells stay and only take the
                    // current Uncheckable flag. Any other change empties the cell cache and makes
                    // the pager rebuild its pages.
                    if (args.Action == NotifyCollectionChangedAction.Move)
                    {
                        bool uncheckable = Element.Uncheckable;
                        // Positions that were never instantiated are null slots in the returned
                        // array, hence the null check.
                        C005DataFieldPagesViewCellContent[] items = Adapter.GetAllCell();
                        foreach (C005DataFieldPagesViewCellContent i in items)
                        {
                            if (i != null)
                            {
                                i.Uncheckable = uncheckable;
                            }
                        }
                        return;
                    }
                    Adapter.UpdateItem();
                    viewPager.NotifyDataSetChanged();
                };

                SetNativeControl(viewPager);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Pushes model-side selection changes to the pager. OnPageSelected also writes
            // SelectedIndex, so both directions meet here.
            if (e.PropertyName == "SelectedIndex")
            {
                ((LoopViewPager)Control).CurrentItem = Element.SelectedIndex;
            }
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        /// <summary>
        /// Debounces selection. Each call stops and disposes the pending timer and starts a new
        /// single-shot 500 ms timer. If the user swipes through pages 1, 2 and 3 within half a
        /// second, only page 3 ends up marked as selected.
        /// </summary>
        public void OnPageSelected(int position)
        {
            Timer?.Stop();
            Timer?.Dispose();
            Timer = new Timer();
            Timer.Enabled = true;
            Timer.AutoReset = false;
            Timer.Interval = 500;
            Timer.Elapsed += delegate
            {

                // System.Timers.Timer raises Elapsed on a thread-pool thread, so the cell and
                // element updates are marshalled to the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Clears Selected on every cached cell first, so at most one cell stays
                    // selected.
                    for (int i = 0; i < Element.Items.Count; i++)
                    {
                        C005DataFieldPagesViewCellContent cell = Adapter.GetCell(i);
                        if (cell != null)
                        {
                            cell.Selected = false;
                        }
                    }
                    C005DataFieldPagesViewCellContent currentCell = Adapter.GetCell(position);
                    // The cell at this position may not be instantiated, because GetCell returns
                    // null for pages that were never created or whose cells were dropped.
                    if (currentCell != null)
                    {
                        currentCell.Selected = true;
                    }
                    Element.SelectedIndex = position;
                });

            };
            Timer.Start();
        }
    }


    /// <summary>
    /// Keeps one Forms cell and its converted native view per position in two parallel arrays. Both
    /// are created lazily and reused each time the pager instantiates that page again.
    /// </summary>
    internal class C005ViewPagerAdapter : PagerAdapter
    {
        private C005DataFieldPagesView PageView;
        private C005DataFieldPagesViewCellContent[] Items;
        private Android.Views.ViewGroup[] NativeViews;
        private readonly Context context;
        /// <summary>
        /// Count is read live from the element's list, so it can exceed the array lengths after
        /// items are added.
        /// </summary>
        public override int Count => PageView.Items.Count;

        public C005ViewPagerAdapter(C005DataFieldPagesView view, Context context)
        {
            PageView = view;
            this.context = context;
            Items = new C005DataFieldPagesViewCellContent[Count];
            NativeViews = new Android.Views.ViewGroup[Count];
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var layout = Android.Views.View.Inflate(context, Resource.Layout.view_c005_datafield, null);
            // With no items, the inflated layout is returned without being added to the container.
            if (Count > 0)
            {
                // The arrays are sized when the adapter is created, so they are grown again once
                // the list holds more items.
                if (Items.Length < Count)
                {
                    // Example: arrays created for 3 items, and the list has since grown to 5.
                    // Instantiating position 4 resizes both arrays to 5, and the new slots start
                    // null.
                    Array.Resize(ref Items, Count);
                    Array.Resize(ref NativeViews, Count);
                }
                // A null slot, whether never filled or cleared by UpdateItem, rebuilds both the
                // cell and its native view at fixed 154 by 224 bounds.
                if (Items[position] == null)
                {
                    Items[position] = PageView.GetItemContent(position);
                    NativeViews[position] = ViewConverter.ConvertFormsToNative(Items[position], new Xamarin.Forms.Rectangle(0, 0, 154.0, 224.0));
                }

                Android.Views.ViewGroup nativeView = NativeViews[position];
                LinearLayout parent = layout.FindViewById<LinearLayout>(Resource.Id.c005_layout);


                // An Android view can have only one parent, so the cached view must leave the
                // layout it was last shown in before it can join the fresh one.
                Android.Views.ViewGroup vp = (Android.Views.ViewGroup)nativeView.Parent;
                /// 別のもので利用していた場合、取り外す
                if (vp != null)
                {
                    vp.RemoveView(nativeView);
                }


                parent.AddView(nativeView);


                container.AddView(layout);
            }

            return layout;
        }

        /// <summary>
        /// The pager's key object is the inflated page layout returned by InstantiateItem, so a
        /// page matches only that layout.
        /// </summary>
        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object)
        {
            return @object.Equals(view);
        }

        /// <summary>
        /// Only the page layout is removed. The cached cell and native view stay in the arrays for
        /// reuse.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            container.RemoveView((Android.Views.View)@object);
        }

        public C005DataFieldPagesViewCellContent GetCell(int index)
        {
            // Returns null both for an empty slot and for an index past the end of the array.
            return index < Items.Length ? Items[index] : null;
        }

        public C005DataFieldPagesViewCellContent[] GetAllCell()
        {
            // Returns the live array, so callers see and can change the cache itself.
            return Items;

        }
        public void UpdateItem()
        {
            if (Items.Length == 0)
            {
                return;
            }
            // This walks every cached cell in the arrays.
            for (int i = 0; i < Items.Length; i++)
            {
                // Disposes each cached cell and nulls its slot. The native views stay in place and
                // are replaced when InstantiateItem rebuilds the cell.
                Items[i]?.Dispose();
                Items[i] = null;
            }
        }
    }
}

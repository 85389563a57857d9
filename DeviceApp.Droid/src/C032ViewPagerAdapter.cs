/*
 * Supplies pages to the InfinityViewPager for C032DataFieldPagesView. Each page is built from the
 * element's item content converted to a native view, and both are cached by pager position until
 * the page is destroyed. Taps on the selected page are passed to its cell and to the element. When
 * the items are reordered, Animation slides a freshly built view for the current page in over the
 * dimmed old one. OnAnimationEnd then swaps the cache entry, forces every page to rebuild and has
 * the renderer update the selection. A static flag blocks taps while this runs.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using DeviceApp.View;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DeviceApp.Droid
{
    internal class C032ViewPagerAdapter : InfinityBaseAdapter, Android.Animation.Animator.IAnimatorListener
    {
        private C032DataFieldPagesView PageView;
        /// <summary>
        /// Both dictionaries are keyed by pager position, not by item index, so one item shown at
        /// two pager positions gets two separate cells.
        /// </summary>
        private Dictionary<int, C032DataFieldPagesViewCellContent> Items;
        private Dictionary<int, Android.Views.ViewGroup> NativeViews;
        /// <summary>
        /// TargetIndex, ViewPager and Renderer are set by Animation and read back in
        /// OnAnimationEnd. TargetIndex is a pager position.
        /// </summary>
        private int TargetIndex;
        private InfinityViewPager ViewPager;
        private C032DataFieldRenderer Renderer;
        private readonly Context context;
        /// <summary>
        /// Static, so a running animation blocks taps on the pages of every adapter instance.
        /// </summary>
        static bool IsAnimation = false;
        private bool isflag { get; set; }
        public override int Count => base.Count;
        public C032ViewPagerAdapter(C032DataFieldPagesView view, Context context)
        {
            PageView = view;
            this.context = context;
            // The real count is stored in the base adapter before IsInfinity is decided, so
            // GetRealCount already reflects the element's list.
            SetRealCount(PageView.Items.Count);
            IsInfinity = GetRealCount() > 2;
            Items = new Dictionary<int, C032DataFieldPagesViewCellContent>();
            NativeViews = new Dictionary<int, ViewGroup>();
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // realPosition is the converted index used to fetch content and to compare with
            // SelectedIndex. position remains the cache key.
            int realPosition = ConvertToDummyPosition(position);

            var layout = Android.Views.View.Inflate(context, Resource.Layout.view_c032_datafield, null);

            if (GetRealCount() > 0)
            {
                // Content and native view are checked separately. After UpdateItem has replaced
                // both, neither is rebuilt here.
                if (!Items.ContainsKey(position))
                {
                    Items[position] = PageView.GetItemContent(realPosition);
                }
                if (!NativeViews.ContainsKey(position))
                {
                    NativeViews[position] = ViewConverter.ConvertFormsToNative(Items[position], new Xamarin.Forms.Rectangle(0, 0, 154.0, 194.0));
                }

                Android.Views.ViewGroup nativeView = NativeViews[position];
                Android.Widget.RelativeLayout parent = layout.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.c005_layout);


                Android.Views.ViewGroup vp = (Android.Views.ViewGroup)nativeView.Parent;
                /// 別のもので利用していた場合、取り外す
                if (vp != null)
                {
                    vp.RemoveView(nativeView);
                }


                parent.AddView(nativeView);

                // Turning off clipping on the container lets page content draw outside its own
                // bounds, as Animation also allows further up the pager's parents.
                container.SetClipToPadding(false);
                container.SetClipChildren(false);


                container.AddView(layout);

                // The touch handler is attached only if TapEnable is true when the page is
                // instantiated.
                if (PageView.TapEnable)
                {
                    layout.Touch += (object s, Android.Views.View.TouchEventArgs e) =>
                    {
                        // Taps are ignored while the Move animation runs. Only the page whose
                        // converted index equals SelectedIndex reacts: Down presses the cell, Up
                        // releases it and raises the view's click, and Cancel only releases it.
                        if (IsAnimation)
                        {
                            return;
                        }
                        if (PageView.SelectedIndex == realPosition)
                        {

                            switch (e.Event.Action)
                            {
                                case MotionEventActions.Down:
                                    Items[position].OnDown();
                                    break;
                                case MotionEventActions.Up:
                                    Items[position].OnRelease();
                                    PageView.OnClick();
                                    break;
                                case MotionEventActions.Cancel:
                                    Items[position].OnRelease();
                                    break;
                            }
                        }

                    };
                }

            }

            return layout;
        }

        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object)
        {
            // Reference comparison against the layout returned by InstantiateItem.
            return view == @object;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            // Destroying a page disposes and drops its cached cell and native view, so returning
            // to that position builds fresh ones.
            container.RemoveView((Android.Views.View)@object);
            if (Items.ContainsKey(position))
            {
                Items[position].Dispose();
                Items.Remove(position);
            }
            if (NativeViews.ContainsKey(position))
            {
                NativeViews[position].Dispose();
                NativeViews.Remove(position);
            }
        }

        public override int GetItemPosition(Java.Lang.Object @object)
        {
            // PositionNone makes the pager treat every page as stale on NotifyDataSetChanged, so
            // all live pages are destroyed and instantiated again. OnAnimationEnd relies on this
            // to show the replaced cell.
            return PositionNone;
        }

        public C032DataFieldPagesViewCellContent GetCell(int index)
        {
            if (Items.ContainsKey(index))
            {
                return Items[index];
            }
            return null;
        }

        /// <summary>
        /// Runs after a Move; index is the pager's current position, and its native view must
        /// already be cached. A new native view for the item now at that position is stacked over
        /// the old one in the same layout. Clipping is turned off up to the pager's grandparent, so
        /// the new view can be drawn below its bounds. The old view is dimmed to 0.2 alpha while
        /// the new one slides up.
        /// </summary>
        public void Animation(int index, InfinityViewPager viewPager, C032DataFieldRenderer renderer)
        {
            IsAnimation = true;
            TargetIndex = index;
            ViewPager = viewPager;
            Renderer = renderer;
            var cellContent = NativeViews[index];
            var viewparent = (Android.Widget.RelativeLayout)cellContent.Parent;
            var nativeView = ViewConverter.ConvertFormsToNative(PageView.GetItemContent(ConvertToDummyPosition(index)), new Xamarin.Forms.Rectangle(0, 0, 154.0, 194.0));
            var parent = (Android.Views.ViewGroup)nativeView.Parent;
            // 別のもので利用していた場合、取り外す
            if (parent != null)
            {
                parent.RemoveView(nativeView);
            }


            if (viewparent != null)
            {
                viewparent.AddView(nativeView);
                viewparent.SetClipChildren(false);
                viewparent.SetClipToPadding(false);
            }


            cellContent.Alpha = 0.2f;

            var viewpagerparent = (Android.Views.ViewGroup)ViewPager.Parent;
            if (viewpagerparent != null)
            {
                viewpagerparent.SetClipChildren(false);
                viewpagerparent.SetClipToPadding(false);
                var vvparent = (Android.Views.ViewGroup)viewpagerparent.Parent;
                if (vvparent != null)
                {
                    vvparent.SetClipChildren(false);
                    vvparent.SetClipToPadding(false);
                }
            }

            // The starting offset is 1.1 times the old view's height. For example, a 200 px cell
            // starts 220 px below and rises to 0 over 500 ms.
            var height = cellContent.Height * 1.1f;

            var path = ObjectAnimator.OfFloat(nativeView, "translationY", height, 0.0f);



            path.SetDuration(500);
            path.AddListener(this);
            path.Start();
        }
        /// <summary>
        /// The content is taken for TargetIndex. OnAnimationEnd passes TargetIndex as index, so
        /// both refer to the same position. The cached native view entry is overwritten with a new
        /// conversion.
        /// </summary>
        public void UpdateItem(int index)
        {
            Items[index]?.Dispose();

            Items[index] = PageView.GetItemContent(ConvertToDummyPosition(TargetIndex));
            NativeViews[index] = ViewConverter.ConvertFormsToNative(Items[index], new Xamarin.Forms.Rectangle(0, 0, 154.0, 194.0));
        }

        /// <summary>
        /// Disposes and removes only the content cells; NativeViews keeps its entries.
        /// </summary>
        public void ClearItem()
        {
            foreach (var i in Items.Values)
            {
                i.Dispose();
            }
            Items.Clear();
        }
        /// <summary>
        /// Returns the live dictionary, so UpdateSelect iterates the cache itself.
        /// </summary>
        public Dictionary<int, C032DataFieldPagesViewCellContent> GetItems()
        {
            return Items;
        }
        public void OnAnimationCancel(Android.Animation.Animator animation)
        {
        }

        /// <summary>
        /// Removes the dimmed old view and leaves the slid-in view in the layout. It then refreshes
        /// the cache, forces all pages to rebuild through PositionNone and updates the selection
        /// through the renderer. Only after that are taps allowed again.
        /// </summary>
        public void OnAnimationEnd(Android.Animation.Animator animation)
        {
            var cellContent = NativeViews[TargetIndex];
            var parent = (Android.Widget.RelativeLayout)cellContent.Parent;

            if (parent != null)
            {
                parent.RemoveView(cellContent);
            }

            UpdateItem(TargetIndex);
            NotifyDataSetChanged();
            Renderer.UpdateSelect(TargetIndex);
            IsAnimation = false;
        }

        public void OnAnimationRepeat(Android.Animation.Animator animation)
        {
        }

        public void OnAnimationStart(Android.Animation.Animator animation)
        {
        }
    }




}

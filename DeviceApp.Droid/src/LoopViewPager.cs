/*
 * Turns a ViewPager into an endless loop by wrapping the given adapter in LoopPagerAdapterWrapper
 * and converting between the wrapper's inner positions and the caller's real positions. The nested
 * OnPageChange is registered on the base pager at construction. When the pager rests on inner
 * position 0 or Count-1, it jumps without animation to the inner position the wrapper gives for
 * the same real page. It also forwards scroll, state and selection events, with real positions, to
 * the single listener stored by AddOnPageChangeListener. The Adapter and CurrentItem accessors
 * convert positions the same way, and OnMeasure pads both sides so pages beside the centre one are
 * drawn.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;
using DeviceApp.Droid.Common;

namespace DeviceApp.Droid
{
    public class LoopViewPager : ViewPager
    {
        /// <summary>
        /// Relays base pager events to the caller's listener, translating inner positions to real
        /// ones through LoopAdapter.
        /// </summary>
        public class OnPageChange : Java.Lang.Object, ViewPager.IOnPageChangeListener
        {
            private LoopViewPager ViewPager;

            public OnPageChange(LoopViewPager loopView)
            {
                ViewPager = loopView;
            }

            /// <summary>
            /// This method will be invoked when the current page is scrolled, either as part
            /// of a programmatically initiated smooth scroll or a user initiated touch scroll.
            /// </summary>
            /// <param name="position"></param>
            /// <param name="positionOffset"></param>
            /// <param name="positionOffsetPixels"></param>
            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
                // In order to make continuous loop, we need to repostion the offscreen view
                var realPosition = position;
                if (ViewPager.LoopAdapter != null)
                {
                    realPosition = ViewPager.LoopAdapter.ToRealPosition(position);
                    // Offset zero now and on the previous call means scrolling has settled. If
                    // that happens on an edge inner position, the pager is moved to the same real
                    // page, which SetCurrentItem maps back to an inner position.
                    if (positionOffset == 0 && ViewPager.PreviousOffset == 0 && (position == 0 || position == ViewPager.LoopAdapter.Count - 1))
                    {
                        ViewPager.SetCurrentItem(realPosition, false);
                    }
                }

                // Stored for the next call's settle check.
                ViewPager.PreviousOffset = positionOffset;
                if (ViewPager.OnPageChangeListener != null)
                {
                    // On the last real page the offset is not forwarded. Past halfway it reports
                    // page 0 with no offset, and otherwise the last page with no offset. For
                    // example, with 5 real pages, realPosition 4 and offset 0.7 reports (0, 0, 0).
                    if (realPosition != ViewPager.LoopAdapter.GetRealCount() - 1)
                    {
                        ViewPager.OnPageChangeListener.OnPageScrolled(realPosition, positionOffset, positionOffsetPixels);
                    }
                    else
                    {
                        if (positionOffset > .5)
                        {
                            ViewPager.OnPageChangeListener.OnPageScrolled(0, 0, 0);
                        }
                        else
                        {
                            ViewPager.OnPageChangeListener.OnPageScrolled(realPosition, 0, 0);
                        }
                    }
                }
            }

            /// <summary>
            /// Called when the scroll state changes. Useful for discovering when the user begins
            /// dragging, when the pager is automatically settling to the current page, or when it is
            /// fully stopped/idle.
            /// </summary>
            /// <param name="state"></param>
            public void OnPageScrollStateChanged(int state)
            {
                if (ViewPager.LoopAdapter != null)
                {
                    var position = ViewPager.GetSuperCurrentItem();
                    var realPosition = ViewPager.LoopAdapter.ToRealPosition(position);
                    // The same edge jump as in OnPageScrolled, done once the scroll becomes idle,
                    // which covers cases where no zero-offset pair arrives.
                    if (state == (int)Android.Widget.ScrollState.Idle)
                    {
                        if (position == 0 || position == ViewPager.LoopAdapter.Count - 1)
                        {
                            ViewPager.SetCurrentItem(realPosition, false);
                        }
                    }
                }

                if (ViewPager.OnPageChangeListener != null)
                {
                    ViewPager.OnPageChangeListener.OnPageScrollStateChanged(state);
                }
            }

            /// <summary>
            /// This method will be invoked when a new page become selected. Animation is not
            /// necessarily complete.
            /// </summary>
            /// <param name="position"></param>
            public void OnPageSelected(int position)
            {
                var realPosition = ViewPager.LoopAdapter.ToRealPosition(position);
                // Only a change of real page is forwarded, so two inner positions that map to the
                // same real page report a single selection.
                if (ViewPager.PreviousPosition != realPosition)
                {
                    ViewPager.PreviousPosition = realPosition;
                    if (ViewPager.OnPageChangeListener != null)
                    {
                        ViewPager.OnPageChangeListener.OnPageSelected(realPosition);
                    }
                }
            }
        }

        /// <summary>
        /// Holds one listener only; each AddOnPageChangeListener call replaces it.
        /// </summary>
        private ViewPager.IOnPageChangeListener OnPageChangeListener;

        private LoopPagerAdapterWrapper LoopAdapter;

        /// <summary>
        /// Never assigned, so it is false, and boundary caching stays off unless SetBoundaryCaching
        /// is called.
        /// </summary>
        private static readonly bool DEFAULT_BOUNDARY_CASHING;
        bool BoundaryCaching = DEFAULT_BOUNDARY_CASHING;

        public override PagerAdapter Adapter
        {
            get
            {
                // Returns null when no adapter has been set, and otherwise the caller's own
                // adapter rather than the wrapper.
                return LoopAdapter == null ? LoopAdapter : LoopAdapter.GetRealAdapter();
            }

            set
            {
                // Each assignment builds a new wrapper, carries over the boundary caching flag,
                // and moves to real page 0 without animation.
                LoopAdapter = new LoopPagerAdapterWrapper(value);
                LoopAdapter.SetBoundaryCaching(BoundaryCaching);
                base.Adapter = LoopAdapter;
                SetCurrentItem(0, false);
            }
        }

        public override int CurrentItem
        {
            get
            {
                // Converts the base pager's inner position to a real page, or gives 0 when there
                // is no adapter.
                return LoopAdapter == null ? 0 : LoopAdapter.ToRealPosition(base.CurrentItem);
            }
            set
            {
                // Smooth-scrolls only when the real page actually changes.
                if (CurrentItem != value)
                {
                    SetCurrentItem(value, true);
                }
            }
        }

        /// <summary>
        /// Both start at -1, before any event. Because the edge jump needs PreviousOffset == 0, the
        /// first OnPageScrolled call cannot trigger it.
        /// </summary>
        float PreviousOffset = -1f;
        float PreviousPosition = -1f;

        public LoopViewPager(Context context) : base(context)
        {
            init();

            var dp = context.Resources.DisplayMetrics.Density;

            // Padding Setting
            this.SetClipToPadding(false);
            this.OverScrollMode = OverScrollMode.Never;
            this.SetClipChildren(false);
            this.SetClipToPadding(false);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            var width = Android.Views.View.MeasureSpec.GetSize(widthMeasureSpec);
            var paddingAll = Utility.ConvertDp2Px(154f, this.Context);
            // Leaves a page area of 154 dp plus 16 dp between the paddings. For example, at width
            // 1080 px and density 3, 154 dp is 462 px, (1080 - 462) / 2 - 24 = 285 px on each
            // side, and 510 px (170 dp) is left in the middle.
            var paddingHalf = (int)((width - paddingAll) / 2) - (int)Utility.ConvertDp2Px(8f, this.Context);

            this.SetPadding(paddingHalf, 0, paddingHalf, 0);
        }

        /// <summary>
        /// Subtracts one, wraps -1 round to count-1, and otherwise takes the rest modulo count.
        /// With count 3, inner positions 0, 1, 3 and 4 map to 2, 0, 2 and 0.
        /// </summary>
        public static int ToRealPosition(int position, int count)
        {
            position = position - 1;
            if (position < 0)
            {
                position += count;
            }
            else
            {
                position = position % count;
            }
            return position;
        }

        /// <summary>
        /// If set to true, the boundary views (i.e. first and last) will never be destroyed
        /// This may help to prevent "blinking" of some views
        /// </summary>
        /// <param name="flag"></param>
        public void SetBoundaryCaching(bool flag)
        {
            BoundaryCaching = flag;
            if (LoopAdapter != null)
            {
                LoopAdapter.SetBoundaryCaching(flag);
            }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // Expects Adapter to have been set, since it reads LoopAdapter. Takes a real page
            // index and passes the wrapper's inner index to the base pager.
            var realPosition = LoopAdapter.ToInnerPosition(item);
            base.SetCurrentItem(realPosition, smoothScroll);
        }

        public override void AddOnPageChangeListener(ViewPager.IOnPageChangeListener listener)
        {
            OnPageChangeListener = listener;
        }

        public int GetSuperCurrentItem()
        {
            // The raw inner position, which OnPageChange uses to spot the edge positions.
            return base.CurrentItem;
        }

        public void NotifyDataSetChanged()
        {
            // Goes to the wrapper, so an adapter must have been set first.
            LoopAdapter.NotifyDataSetChanged();
        }

        private void init()
        {
            OnPageChange pageChange = new OnPageChange(this);
            // Registered through base because the override only stores the caller's listener.
            base.AddOnPageChangeListener(pageChange);
        }
    }
}

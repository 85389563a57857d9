/*
 * Wraps another PagerAdapter so a ViewPager can loop. It reports two extra pages, one before the
 * first and one after the last, and translates each pager position back to an index in the wrapped
 * adapter, to which it forwards the lifecycle calls. With boundary caching on, pages destroyed at
 * the first and last real positions are kept in a sparse array. They are handed back when the same
 * position is instantiated again, rather than being rebuilt by the wrapped adapter.
 */
using System;
using Android.OS;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Android.Util;
using Android.Views;

namespace DeviceApp.Droid
{
    /// <summary>
    /// ループ用Adapterをラップするクラス
    /// </summary>
    internal class LoopPagerAdapterWrapper : AndroidX.ViewPager.Widget.PagerAdapter
    {
        PagerAdapter Adapter;
        bool BoundaryCaching;

        /// <summary>
        /// ページ数を取得する
        /// 前後に1ページを余分に配置しておく
        /// </summary>
        public override int Count
        {
            get
            {
                // For 3 real pages the pager sees 5 positions: 0 shows the last real page, 1 to 3
                // show the real pages, and 4 shows the first real page again.
                return Adapter.Count + 2;
            }
        }

        public void SetBoundaryCaching(bool flag)
        {
            BoundaryCaching = flag;
        }
        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object)
        {
            return Adapter.IsViewFromObject(view, @object);
        }

        /// <summary>
        /// Cache of items held back by DestroyItem, keyed by pager position; it is only filled
        /// while BoundaryCaching is true.
        /// </summary>
        SparseArray<ToDestroy> Array = new SparseArray<ToDestroy>();

        public LoopPagerAdapterWrapper(PagerAdapter adapter)
            : base()
        {
            Adapter = adapter;
        }
        public override void NotifyDataSetChanged()
        {
            // A data change discards every cached item, so stale pages are never handed back
            // afterwards.
            Array = new SparseArray<ToDestroy>();
            base.NotifyDataSetChanged();
        }

        public override int GetItemPosition(Java.Lang.Object @object)
        {
            // PositionNone tells the ViewPager that every current item has changed, so a data-set
            // change recreates all pages.
            return PositionNone;
        }

        /// <summary>
        /// 現実位置を取得する
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public int ToRealPosition(int position)
        {
            int realCount = this.GetRealCount();
            if (realCount == 0)
            {
                return 0;
            }
            else
            {
                // For 3 real pages, position 0 gives -1 % 3 = -1, which the correction below turns
                // into 2 (the last page). Position 4 gives 3 % 3 = 0 (the first page).
                int realPosition = (position - 1) % realCount;
                if (realPosition < 0)
                {
                    realPosition += realCount;
                }
                return realPosition;
            }
        }

        public int ToInnerPosition(int realPosition)
        {
            // Inverse of ToRealPosition for real pages: real index 0 sits at pager position 1.
            int innerPosition = realPosition + 1;
            return innerPosition;
        }

        /// <summary>
        /// 最初の位置を取得する
        /// </summary>
        /// <returns></returns>
        private int GetRealFirstPosition()
        {
            return 1;
        }

        /// <summary>
        /// 最後の位置を取得する
        /// </summary>
        /// <returns></returns>
        private int GetRealLastPosition()
        {
            // With 3 real pages this is position 3, the last position that shows a real page
            // directly.
            return GetRealFirstPosition() + this.GetRealCount() - 1;
        }

        /// <summary>
        /// ページ数を取得する
        /// </summary>
        /// <returns></returns>
        public int GetRealCount()
        {
            return this.Adapter.Count;
        }

        /// <summary>
        /// Adapterを取得する
        /// </summary>
        /// <returns></returns>
        public PagerAdapter GetRealAdapter()
        {
            return this.Adapter;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // Fragment-based wrapped adapters receive the pager position unchanged; any other
            // adapter receives the folded real index.
            int realPosition = (this.Adapter is FragmentPagerAdapter || this.Adapter is FragmentStatePagerAdapter) ?
                position : ToRealPosition(position);
            if (this.BoundaryCaching)
            {
                // A cached item for this exact position is reused and removed from the cache, so
                // each kept item is returned only once.
                var toDestroy = Array.Get(position);
                if (toDestroy != null)
                {
                    Array.Remove(position);
                    return toDestroy.Object;
                }
            }

            return Adapter.InstantiateItem(container, realPosition);
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            int firstPosition = this.GetRealFirstPosition();
            int lastPosition = this.GetRealLastPosition();
            int realPosition = (this.Adapter is FragmentPagerAdapter || this.Adapter is FragmentStatePagerAdapter) ?
                position : ToRealPosition(position);
            // Only items at the first and last real positions are cached. Every other item is
            // destroyed by the wrapped adapter right away.
            if (this.BoundaryCaching && (position == firstPosition || position == lastPosition))
            {
                Array.Put(position,
                    new ToDestroy(container, realPosition, @object));
            }
            else
            {
                this.Adapter.DestroyItem(container, realPosition, @object);
            }
        }

        public override void FinishUpdate(ViewGroup container)
        {
            this.Adapter.FinishUpdate(container);
        }

        public override void RestoreState(IParcelable state, Java.Lang.ClassLoader loader)
        {
            this.Adapter.RestoreState(state, loader);
        }

        public override IParcelable SaveState()
        {
            return Adapter.SaveState();
        }

        public override void StartUpdate(ViewGroup container)
        {
            this.Adapter.StartUpdate(container);
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            this.Adapter.SetPrimaryItem(container, position, @object);
        }

        /// <summary>
        /// 破棄されるアイテムを保持するクラス
        /// </summary>
        public class ToDestroy
        {
            /// <summary>
            /// コンテナ
            /// </summary>
            public ViewGroup Container;

            /// <summary>
            /// 位置
            /// </summary>
            public int Position;

            /// <summary>
            /// オブジェクト
            /// </summary>
            public Java.Lang.Object Object;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="container">コンテナ</param>
            /// <param name="position">位置</param>
            /// <param name="object">オブジェクト</param>
            public ToDestroy(ViewGroup container, int position,
                             Java.Lang.Object @object)
            {
                Container = container;
                Position = position;
                Object = @object;
            }
        }
    }
}

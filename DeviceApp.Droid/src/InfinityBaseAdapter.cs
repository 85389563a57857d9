/*
 * Base pager adapter for looping carousels. It keeps the real page count and, when IsInfinity is
 * set, reports a fixed 1001 pages so the pager can start near the middle and scroll far in either
 * direction. ConvertToDummyPosition folds any pager index back onto a real page.
 */
using Android.Runtime;
using Android.Views;
using Java.Lang;
using AndroidX.ViewPager.Widget;
using System;

namespace DeviceApp.Droid
{
    /// <summary>
    /// 　無限スクロール用共通アダプタクラス
    /// </summary>
    internal class InfinityBaseAdapter : PagerAdapter
    {
        /// <summary>
        /// 全てのデータのサイズ
        /// </summary>
        public override int Count
        {
            get
            {
                //無限にスクロールさせる
                if (!IsInfinity)
                    return GetRealCount();
                return 1001;
            }
        }

        /// <summary>
        /// 無限スクロールを有効にするかどうか
        /// </summary>
        public bool IsInfinity { get; set; }

        /// <summary>
        /// -1 means SetRealCount has not been called yet; GetRealCount reports that as 0.
        /// </summary>
        private int RealCount = -1;

        public InfinityBaseAdapter()
            : base()
        {
        }
        public void SetRealCount(int count)
        {
            RealCount = count;
        }

        public int GetRealCount()
        {
            if (RealCount == -1)
                return 0;
            else
                return RealCount;
        }

        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object)
        {
            // Pages are matched by equality with their view, so InstantiateItem in a subclass must
            // return the page View itself.
            return @object.Equals(view);
        }

        /// <summary>
        /// 疑似的な現在のポジションを取得
        /// </summary>
        /// <param name="realPosition">現実位置</param>
        /// <returns></returns>
        public int ConvertToDummyPosition(int realPosition)
        {
            if (GetRealCount() == 0)
                return 0;

            System.Diagnostics.Debug.WriteLine("RealPosition=" + realPosition.ToString() + "DummyPosition=" + (realPosition % GetRealCount()).ToString());
            // For example, pager index 502 with 5 real pages gives 2. A count of 0 returns 0
            // above, which avoids division by zero.
            return realPosition % GetRealCount();
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }
    }
}

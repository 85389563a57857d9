/*
 * ViewPager for the looping carousel that shows one 154dp-wide page centred, with its neighbours
 * visible in the side padding. When given an InfinityBaseAdapter, it jumps to a start index in the
 * middle of the adapter's reported range so the user can scroll both ways. The setter reads
 * IsInfinity, the real count and InitPageIndex only once, so all three must be set before Adapter
 * is assigned.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using AndroidX.ViewPager.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

using DeviceApp.Droid.Common;

namespace DeviceApp.Droid
{
    /// <summary>
    /// 　無限スクロール用ViewPager
    /// </summary>
    internal class InfinityViewPager : ViewPager
    {
        InfinityBaseAdapter InfinitePagerAdapter { get; set; }

        public override PagerAdapter Adapter
        {
            get { return base.Adapter; }
            set
            {
                // The value must be an InfinityBaseAdapter; any other adapter fails this cast.
                InfinitePagerAdapter = (InfinityBaseAdapter)value;
                base.Adapter = InfinitePagerAdapter;

                //無限スクロールに必要な変数を初期化する
                Pages = InfinitePagerAdapter.GetRealCount();

                var div = 0;
                //Divid by zero?
                if (Pages != 0)
                {
                    div = InfinitePagerAdapter.Count / Pages;
                }

                //最初位置を計算する
                FirstPos = (div / 2) * Pages + InitPageIndex;
                //最初位置を設定する
                CurrentItem = FirstPos;
            }
        }

        public override int CurrentItem
        {
            get
            {
                return base.CurrentItem;
            }
            set
            {
                base.CurrentItem = value;
            }
        }

        int FirstPos;
        int Pages;

        public int InitPageIndex = 0;

        public InfinityViewPager(Context context)
            : base(context)
        {
            var DensityTwo = context.Resources.DisplayMetrics.Density;
            SetClipToPadding(false);
            OverScrollMode = OverScrollMode.Never;
            // Turning off child and padding clipping lets neighbouring pages draw into the side
            // padding set in OnMeasure.
            SetClipChildren(false);
            SetClipToPadding(false);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            int ParentWidth = MeasureSpec.GetSize(widthMeasureSpec);
            float dotSize = Utility.ConvertDp2Px(154, Context);
            // ピッタリ枠内に収めると2ページ目以降がズレるので微調整
            var padding = (int)((ParentWidth - dotSize) / 2) - (int)(Utility.ConvertDp2Px(8, Context));
            SetPadding(padding, 0, padding, 0);
        }

        /// <summary>
        /// コントロールの現在のポジションを設定する
        /// 無限スクロールに使われるページの数で現実ポジションを取得
        /// </summary>
        /// <param name="item">位置</param>
        /// <param name="smoothScroll">スクロールるかどうか</param>
        public override void SetCurrentItem(int item, bool smoothScroll)
        {
            base.SetCurrentItem(item, smoothScroll);
        }

        private int GetOffsetAmount()
        {
            return InfinitePagerAdapter.Count / 2 - InfinitePagerAdapter.GetRealCount();
        }

        /// <summary>
        /// 全てのデータが変更されたことを表示する
        /// </summary>
        public void NotifyDataSetChanged()
        {
            InfinitePagerAdapter.NotifyDataSetChanged();
        }
    }
}

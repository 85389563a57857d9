/*
 * Renders an AbsMenuItem as a LinearLayout holding a full-size view that tints the item only while
 * it is pressed, and turns raw touches into single-tap and long-press calls on the element.
 * OnTouch tracks each press: Down tints the item and starts a stopwatch, vertical movement over 15
 * pixels cancels the press, and Up calls OnLongPress if the press lasted over 500 ms. Single taps
 * arrive through the GestureDetector's OnSingleTapUp, which is skipped when the press moved out or
 * was already handled. The shared notified flag keeps one press from producing both calls. The
 * touch listener is attached only when the element allows line taps and is neither grayed out nor
 * tap-disabled.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using DeviceApp.View.MenuItems;
using DeviceApp.View.Controls;
using DeviceApp.Droid.Common;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(DeviceApp.View.MenuItems.AbsMenuItem), typeof(DeviceApp.Droid.Renderer.AbsMenuItemRenderer))]
namespace DeviceApp.Droid.Renderer
{
    /// <summary>
    /// AbsMenuItemレンダラー
    /// </summary>
    class AbsMenuItemRenderer : ViewRenderer<AbsMenuItem, Android.Views.View>, global::Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// Milliseconds, measured from Down to Up, that a press must exceed to count as a long
        /// press.
        /// </summary>
        private static readonly int LONG_PRESS_DURATION = 500;

        private Android.Views.ViewGroup menuView;
        private Android.Views.View tapBackgroundView;
        private Android.Views.GestureDetector gestureDetector;

        private readonly Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Y of the Down event, in pixels, used as the origin for the Move distance test.
        /// </summary>
        private float beginPressY;
        private bool isOut;
        /// <summary>
        /// Set once a tap or long press has been delivered for the current press, and reset on
        /// Down.
        /// </summary>
        private bool notified = false;

        public AbsMenuItemRenderer(Android.Content.Context context) : base(context)
        {
            // The listener keeps a reference to this renderer so it can read isOut and notified.
            gestureDetector = new GestureDetector(context, new MyGestureListener(this));
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AbsMenuItem> e)
        {
            base.OnElementChanged(e);

            // The native layout is built once; later element changes reuse it and only re-check
            // whether touch should be attached.
            if (Control == null)
            {
                menuView = new LinearLayout(Context);

                tapBackgroundView = new global::Android.Views.View(Context);
                LinearLayout.LayoutParams layoutParam = new LinearLayout.LayoutParams(
                    LinearLayout.LayoutParams.MatchParent,
                    LinearLayout.LayoutParams.MatchParent);

                // タップ時の背景表示で枠線が見え隠れするため。
                layoutParam.BottomMargin = (int)Utility.ConvertDp2Px(-1, Context);
                layoutParam.TopMargin = (int)Utility.ConvertDp2Px(-1, Context);

                tapBackgroundView.LayoutParameters = layoutParam;
                menuView.AddView(tapBackgroundView);

                SetNativeControl(menuView);
            }

            AbsMenuItem element = Element;
            if (element.canLineTap && element.IsGrayOut == false && element.IsDisableTapped == false)
            {
                menuView.SetOnTouchListener(this);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if ((e.PropertyName == AbsMenuItem.IsGrayOutProperty.PropertyName) || (e.PropertyName == AbsMenuItem.IsDisableTappedProperty.PropertyName))
            {
                if ((Element.IsGrayOut) || (Element.IsDisableTapped))
                {
                    // Clearing the tint here keeps a disabled item from staying shaded if it was
                    // pressed when it changed.
                    menuView.SetOnTouchListener(null);
                    tapBackgroundView.SetBackgroundColor(Color.Transparent.ToAndroid());
                }
                else
                {
                    // 操作を可能にする場合
                    menuView.SetOnTouchListener(this);
                }
            }
        }

        public void OnSingleTap()
        {
            AbsMenuItem element = Element;
            element.OnSingleTap();
            // Marks the press as handled so no long press is reported for it afterwards.
            notified = true;

        }

        public bool OnTouch(global::Android.Views.View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // The pressed tint is black at alpha 0x1A out of 0xFF.
                    tapBackgroundView.SetBackgroundColor(Color.FromHex("#1A000000").ToAndroid());
                    beginPressY = e.GetY();
                    isOut = false;
                    notified = false;
                    stopwatch.Restart();
                    break;
                case MotionEventActions.Up:
                    tapBackgroundView.SetBackgroundColor(Color.Transparent.ToAndroid());
                    stopwatch.Stop();
                    // Example: a Down followed by Up 600 ms later with no movement gives 600 >
                    // 500, so OnLongPress fires and notified is set. OnSingleTapUp then sees
                    // notified and reports no tap. An Up at 300 ms reports no long press and
                    // leaves the tap to the gesture detector.
                    if ((isOut == false) && (stopwatch.ElapsedMilliseconds > LONG_PRESS_DURATION) && !notified)
                    {
                        AbsMenuItem element = Element;
                        element.OnLongPress();
                        notified = true;
                    }
                    break;
                case MotionEventActions.Move:
                    var distanceUp = Math.Abs(e.GetY() - beginPressY);
                    var distanceDown = Math.Abs(beginPressY - e.GetY());
                    // Both distances equal the same absolute value, so this only tests whether
                    // vertical movement from the Down point exceeds 15 pixels; horizontal movement
                    // is ignored.
                    if ((distanceUp > 15) || (distanceDown > 15))
                    {
                        isOut = true;
                        tapBackgroundView.SetBackgroundColor(Color.Transparent.ToAndroid());
                    }
                    break;
                case MotionEventActions.Cancel:
                    // Marking the press as out means neither a tap nor a long press can follow.
                    isOut = true;
                    stopwatch.Stop();
                    tapBackgroundView.SetBackgroundColor(Color.Transparent.ToAndroid());
                    break;
            }
            // The detector is fed after the switch, so the Up branch has already set notified
            // before OnSingleTapUp runs.
            gestureDetector.OnTouchEvent(e);

            // Returning true consumes every event, so this view keeps receiving Move and Up for
            // the press.
            return true;
        }

        private class MyGestureListener : GestureDetector.SimpleOnGestureListener
        {
            private readonly AbsMenuItemRenderer view;
            public MyGestureListener(AbsMenuItemRenderer view)
            {
                this.view = view;
            }
            public override bool OnSingleTapUp(MotionEvent e)
            {
                // A press that moved out or already reported a long press is swallowed without a
                // tap.
                if (view.isOut || view.notified)
                {
                    return true;
                }
                view.OnSingleTap();
                return true;
            }
        }
    }
}

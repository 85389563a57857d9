/*
 * Passes the native touch stream of a TapEffectImageView to its element as press, release and
 * cancel calls, so the element can show a tap effect, and passes completed clicks on separately.
 * Down, Up and Cancel each map to one element method, and a finished tap then also reaches
 * OnClick.
 */
using System;
using DeviceApp.View.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views;

[assembly: ExportRenderer(typeof(DeviceApp.View.Controls.TapEffectImageView), typeof(DeviceApp.Droid.TapEffectImageViewRenderer))]
namespace DeviceApp.Droid
{
    class TapEffectImageViewRenderer : Xamarin.Forms.Platform.Android.VisualElementRenderer<TapEffectImageView>, global::Android.Views.View.IOnTouchListener, global::Android.Views.View.IOnClickListener
    {
        public TapEffectImageViewRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        /// <summary>
        /// A view holds one touch listener and one click listener, so setting them on each element
        /// change replaces the earlier ones.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<TapEffectImageView> e)
        {
            base.OnElementChanged(e);
            
            // The touch listener returns false, so the click listener still receives the gesture.
            this.SetOnTouchListener(this);
            this.SetOnClickListener(this);
            
        }

        public bool OnTouch(global::Android.Views.View v, MotionEvent e)
        {
            // Move and other actions are ignored, so the pressed state stays until Up or Cancel
            // arrives.
            switch (e.Action)
            {
                case MotionEventActions.Down:
                {
                    Element.OnTouch();
                    break;
                }
                case MotionEventActions.Up:
                {
                    // Up arrives even when the finger ended outside the view, so OnRelease can run
                    // without a following OnClick.
                    Element.OnRelease();
                    break;
                }
                case MotionEventActions.Cancel:
                {
                    Element.OnCancel();
                    break;
                }
            }
            // Returns false so the click is still delivered and OnClick fires after Up.
            return false;
        }

        public void OnClick(global::Android.Views.View v)
        {
            Element.OnClick();
        }
    }
}

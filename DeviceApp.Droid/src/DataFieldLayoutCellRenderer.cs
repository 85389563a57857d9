/*
 * Forwards native touches on a data field layout cell to its element: Down raises OnTouched, Up
 * and Cancel raise OnCancelled, and a click raises OnReleased. The touch and click listeners are
 * attached or removed together. They follow TouchEnabled both when the element changes and when
 * the property changes.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DeviceApp.View;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(DeviceApp.View.DataFieldLayouts.DataFieldLayoutCell), typeof(DeviceApp.Droid.DataFieldLayoutCellRenderer))]
namespace DeviceApp.Droid
{
    public class DataFieldLayoutCellRenderer : VisualElementRenderer<DeviceApp.View.DataFieldLayouts.DataFieldLayoutCell>, Android.Views.View.IOnTouchListener, Android.Views.View.IOnClickListener
    {
        public DataFieldLayoutCellRenderer(Context context) : base(context) { }

        public bool OnTouch(Android.Views.View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    Element.OnTouched();
                    break;
                case MotionEventActions.Up:
                    Element.OnCancelled();
                    break;
                case MotionEventActions.Cancel:
                    Element.OnCancelled();
                    break;

            }
            // Returning false leaves the event unconsumed, so the view still handles it and a tap
            // still reaches OnClick. A full tap therefore raises OnTouched, then OnCancelled, then
            // OnReleased.
            return false;
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == "TouchEnabled")
            {
                if (Element.TouchEnabled)
                {
                    SetTouchEvent();
                }
                else
                {
                    UnSetTouchEvent();
                }
            }
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<DeviceApp.View.DataFieldLayouts.DataFieldLayoutCell> e)
        {
            base.OnElementChanged(e);
            // Listeners are removed for the old element first. The new element's TouchEnabled then
            // decides whether to add them again.
            if (e.OldElement != null)
            {
                UnSetTouchEvent();
            }
            if (e.NewElement != null && e.NewElement.TouchEnabled)
            {
                SetTouchEvent();
            }

        }

        private void SetTouchEvent()
        {
            SetOnTouchListener(this);
            SetOnClickListener(this);
        }
        private void UnSetTouchEvent()
        {
            SetOnTouchListener(null);
            SetOnClickListener(null);
        }

        public void OnClick(Android.Views.View v)
        {
            Element.OnReleased();
        }
    }
}

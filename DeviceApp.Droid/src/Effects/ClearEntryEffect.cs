/*
 * Adds a clear button to an Android EditText. A text watcher shows a clear icon at the end
 * whenever there is text, losing focus removes the icon, and a touch listener empties the field
 * when a finger lifts over it. Clearing the text fires the watcher again with empty text, and that
 * hides the icon.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using DeviceApp.Droid.Effects;
using System;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ResolutionGroupName("Effects")]
[assembly: Xamarin.Forms.ExportEffect(typeof(DeviceApp.Droid.Effects.ClearEntryEffect), "ClearEntryEffect")]
namespace DeviceApp.Droid.Effects
{
    public class ClearEntryEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            EditText editText = (EditText)Control;
            editText.AddTextChangedListener(new OnTextChangedListener(editText));
            editText.FocusChange += EditText_FocusChange;
        }

        /// <summary>
        /// Hides the icon on blur; the watcher shows it again on the next text change.
        /// </summary>
        void EditText_FocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            EditText editText = (EditText)sender;
            if (!e.HasFocus)
            {
                editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
            }
        }

        protected override void OnDetached()
        {
        }
    }

    public class OnTextChangedListener : Java.Lang.Object, ITextWatcher
    {
        private EditText editText;

        public OnTextChangedListener(EditText editText)
        {
            this.editText = editText;
        }

        public void AfterTextChanged(IEditable s)
        {
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            if (string.IsNullOrEmpty(s.ToString()))
            {
                editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
            }
            else
            {
                editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ic_enter_clear, 0);
                // A new touch listener is installed on each non-empty change and replaces the
                // previous one.
                editText.SetOnTouchListener(new OnDrawableTouchListener());
            }
        }
    }

    public class OnDrawableTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// Returns true only when it clears the text, so all other touches reach the EditText's
        /// normal handling.
        /// </summary>
        public bool OnTouch(Android.Views.View v, MotionEvent e)
        {
			if (v is EditText && e.Action == MotionEventActions.Up)
			{
				EditText editText = (EditText)v;

				if (!string.IsNullOrEmpty(editText.Text))
				{
					editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ic_enter_clear, 0);
				}

				// Index 2 is the right-side drawable, the slot the clear icon fills in a
				// left-to-right layout.
				if (editText.GetCompoundDrawables()[2] != null)
				{
					int[] location = new int[2];
					v.GetLocationInWindow(location);

					var xLocation = location[0];

					// A release whose x lies within the icon's width of the view's right edge
					// counts as a tap on the icon.
					if (e.RawX >= (v.Width + xLocation) - editText.GetCompoundDrawables()[2].Bounds.Width())
					{
						editText.Text = string.Empty;
						return true;
					}
				}
			}
			return false;
        }
    }
}

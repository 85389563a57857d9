/*
 * An image with a pressed-state overlay and a click callback. An AbsoluteLayout stacks an Image
 * and, on top of it, a translucent black StackLayout that is resized to the whole view on every
 * size allocation. OnTouch shows the overlay, and OnRelease or OnCancel hide it. The class
 * attaches no gesture handling itself, so callers must invoke these methods and OnClick. OnClick
 * passes the bindable Index string to the bound IOnClick listener.
 */
using System;
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class TapEffectImageView : AbsoluteLayout
    {
        private Image ImageView;
        private StackLayout TapEffect;

        /// <summary>
        /// Receives clicks along with the view's Index string, so one listener can tell several
        /// image views apart.
        /// </summary>
        public interface IOnClick
        {
            void OnClick(string index);
        }

        /// <summary>
        /// Registered under the name "Source"; the callback copies each new value to the inner
        /// Image, which is what actually renders it.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(TapEffectImageView), null, propertyChanged: (bindable, oldValue, newValue) =>
        {
            TapEffectImageView imageView = (TapEffectImageView)bindable;
            imageView.ImageView.Source = (ImageSource)newValue;
        });

        public static readonly BindableProperty AspestProperty = BindableProperty.Create("Aspect", typeof(Aspect), typeof(TapEffectImageView), null, propertyChanged: (bindable, oldValue, newValue) =>
        {
            TapEffectImageView imageView = (TapEffectImageView)bindable;
            imageView.ImageView.Aspect = (Aspect)newValue;
        });

        public static readonly BindableProperty IndexProperty = BindableProperty.Create("Index", typeof(string), typeof(TapEffectImageView), null, propertyChanged: (bindable, oldValue, newValue) =>
        {
            TapEffectImageView imageView = (TapEffectImageView)bindable;
            imageView.Index = (string)newValue;
        });

        public static readonly BindableProperty OnClickListenerProperty = BindableProperty.Create("OnClickListener", typeof(IOnClick), typeof(TapEffectImageView), null, propertyChanged: (bindable, oldValue, newValue) =>
        {
            TapEffectImageView imageView = (TapEffectImageView)bindable;
            imageView.OnClickListener = (IOnClick)newValue;
        });

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspestProperty); }
            set { SetValue(AspestProperty, value); }
        }

        public string Index
        {
            get { return (string)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        public IOnClick OnClickListener
        {
            get { return (IOnClick)GetValue(OnClickListenerProperty); }
            set { SetValue(OnClickListenerProperty, value); }
        }

        public TapEffectImageView()
        {
            ImageView = new Image();
            TapEffect = new StackLayout();

            // An alpha of 25/255, about 10 percent, darkens the image slightly while it is
            // touched; the overlay stays hidden until OnTouch.
            TapEffect.BackgroundColor = new Color(0, 0, 0, 25.0/255.0);
            TapEffect.IsVisible = false;

            Children.Add(ImageView);
            // Added after the Image so that it draws above it.
            Children.Add(TapEffect);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Keeps the overlay the same size as the view, so a 100x50 allocation gives a 100x50
            // overlay that covers the whole image.
            TapEffect.HeightRequest = height;
            TapEffect.WidthRequest = width;
        }

        public void OnTouch()
        {
            TapEffect.IsVisible = true;
        }

        public void OnRelease()
        {
            TapEffect.IsVisible = false;
        }

        public void OnCancel()
        {
            TapEffect.IsVisible = false;
        }

        public void OnClick()
        {
            // With no listener bound, a click is ignored.
            if (OnClickListener != null)
            {
                OnClickListener.OnClick(Index);
            }
        }
    }
}

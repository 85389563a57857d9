/*
 * Renders C032DataFieldPagesView as an InfinityViewPager fed by C032ViewPagerAdapter. It keeps the
 * element's SelectedIndex and the cells' Selected flags in step with the page shown. Every page
 * selection goes through UpdateSelect, either at once or after a 500 ms pause when IsDelay is set.
 * Reordering the items triggers the adapter's slide animation, while any other list change
 * replaces the adapter.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using DeviceApp.Model.DataField;
using DeviceApp.View;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidX.ViewPager.Widget;
using Rect = Xamarin.Forms.Rectangle;
using Xamarin.Forms.Internals;
using Java.Lang;
using Android.Runtime;
using Android.Widget;
using System.Timers;

[assembly: ExportRenderer(typeof(C032DataFieldPagesView), typeof(DeviceApp.Droid.C032DataFieldRenderer))]
namespace DeviceApp.Droid
{
    internal class C032DataFieldRenderer : ViewRenderer<C032DataFieldPagesView, Android.Views.View>, ViewPager.IOnPageChangeListener
    {
        private C032ViewPagerAdapter Adapter;
        private readonly Context CurrentContext;
        private Timer Timer;

        public C032DataFieldRenderer(Context context) : base(context)
        {
            CurrentContext = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<C032DataFieldPagesView> e)
        {
            base.OnElementChanged(e);
            // When the element is detached and a pager exists, the adapter's cached cells are
            // disposed and nothing else is set up.
            if (e.NewElement == null && ViewPager != null)
            {
                Adapter.ClearItem();
                return;
            }

            if (Control == null)
            {
                InfinityViewPager viewPager = new InfinityViewPager(CurrentContext);
                Adapter = new C032ViewPagerAdapter(Element, CurrentContext);
                viewPager.InitPageIndex = Element.SelectedIndex;
                viewPager.Adapter = Adapter;
                viewPager.AddOnPageChangeListener(this);

                SetNativeControl(viewPager);

                ((ObservableCollection<DeviceApp.Model.DataField.Page>)Element.Items).CollectionChanged += (sender, args) =>
                {
                    // A Move keeps the adapter and animates the current page into its new content;
                    // the selection is updated when that animation ends. Any other change disposes
                    // the old adapter's cells, installs a new adapter starting at page 0 and
                    // reselects the current item.
                    if (args.Action == NotifyCollectionChangedAction.Move)
                    {
                        Adapter.Animation(viewPager.CurrentItem, viewPager, this);
                        return;
                    }
                    Adapter.ClearItem();
                    Adapter = new C032ViewPagerAdapter(Element, CurrentContext);
                    viewPager.InitPageIndex = 0;
                    viewPager.Adapter = Adapter; 
                    UpdateSelect(viewPager.CurrentItem);
                    viewPager.NotifyDataSetChanged();
                };
            }
        }

        /// <summary>
        /// Takes a pager position. It deselects every cached cell and selects the cell cached at
        /// that position, if there is one. It then converts the position with
        /// ConvertToDummyPosition before storing it, so SelectedIndex holds the converted index,
        /// not the pager position.
        /// </summary>
        public void UpdateSelect(int index)
        {
            foreach (var cell in Adapter.GetItems())
            {
                cell.Value.Selected = false;
            }
            var currentCell = Adapter.GetCell(index);
            if (currentCell != null)
            {
                currentCell.Selected = true;
            }

            index = Adapter.ConvertToDummyPosition(index);
            Element.SelectedIndex = index;
        }
        
        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        /// <summary>
        /// With IsDelay set, selection waits until no page change has happened for 500 ms; each new
        /// selection replaces the single-shot timer. Without IsDelay it is applied at once. Elapsed
        /// runs off the UI thread, hence the hop back to it.
        /// </summary>
        public void OnPageSelected(int position)
        {
            if (Element.IsDelay)
            {
                Timer?.Stop();
                Timer?.Dispose();
                Timer = new Timer();
                Timer.Enabled = true;
                Timer.AutoReset = false;
                Timer.Interval = 500;
                Timer.Elapsed += delegate
                {

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UpdateSelect(position);
                    });
                        
                };
                Timer.Start();
            }
            else
            {
                UpdateSelect(position);
            }
        }

        /// <summary>
        /// Null until a native control of this type has been set.
        /// </summary>
        protected InfinityViewPager ViewPager => Control as InfinityViewPager;
    }
}

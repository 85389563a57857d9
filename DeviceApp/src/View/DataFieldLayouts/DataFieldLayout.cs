/*
 * Shows one of seventeen layout views, picked by the bound Page's LayoutType, and passes cell
 * touches from that view on to an outside listener. Setting Page looks up a factory by LayoutType,
 * builds the view from the page's Parts, and, when the view is a LayoutTypeBase, applies the
 * current CellTouchEnabled state to it. Changing CellTouchEnabled later applies the same wiring to
 * the content already shown. A touch travels from the content view to OnTouch here, and then to
 * TouchListener. Dispose clears the content once.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using DeviceApp.Model.DataField;
using Page = DeviceApp.Model.DataField.Page;

namespace DeviceApp.View.DataFieldLayouts {
    public class DataFieldLayout : ContentView, IDisposable, IDataFieldCellTouchListener {

        /// <summary>
        /// Receives the touches forwarded by OnTouch; while it is null, touches are dropped.
        /// </summary>
        public IDataFieldCellTouchListener TouchListener;


        public static readonly BindableProperty PageProperty = BindableProperty.Create(
            propertyName: nameof(Page),
            returnType: typeof(Page),
            declaringType: typeof(DataFieldLayout),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanging: null,
            propertyChanged: (bindable, oldValue, newValue) => {
                var layout= (DataFieldLayout)bindable;
                var target = (Page)newValue;
                // A null page empties the view and skips the factory lookup.
                if (target==null) {
                    layout.Content = null;
                    return;
                }

                // An unknown LayoutType leaves factory null, so Content becomes null. For example,
                // "18" shows nothing. A null LayoutType makes TryGetValue throw
                // ArgumentNullException.
                factories.TryGetValue(target.LayoutType, out var factory);
                layout.Content= factory?.Invoke(target);
                // A freshly built view has no listener, so the current CellTouchEnabled must be
                // applied here. Otherwise, enabling touch before setting Page would leave the new
                // view unwired.
                if (layout.Content is LayoutTypeBase layoutTypeBase) {
                    if (layout.CellTouchEnabled)
                        layoutTypeBase.TouchListener = layout;
                    else
                        layoutTypeBase.TouchListener = null;
                    layoutTypeBase.CellTouchEnabled = layout.CellTouchEnabled;
                }
            });


        /// <summary>
        /// Keys are the LayoutType strings "1" to "17". Each factory builds a new view and passes
        /// it the page's Parts.
        /// </summary>
        private static readonly Dictionary<string, Func<Page, Xamarin.Forms.View>> factories =
            new Dictionary<string, Func<Page, Xamarin.Forms.View>>() {
                { "1", page => new LayoutType01{Parts = page.Parts } },
                { "2", page => new LayoutType02{Parts = page.Parts } },
                { "3", page => new LayoutType03{Parts = page.Parts } },
                { "4", page => new LayoutType04{Parts = page.Parts } },
                { "5", page => new LayoutType05{Parts = page.Parts } },
                { "6", page => new LayoutType06{Parts = page.Parts } },
                { "7", page => new LayoutType07{Parts = page.Parts } },
                { "8", page => new LayoutType08{Parts = page.Parts } },
                { "9", page => new LayoutType09{Parts = page.Parts } },
                { "10", page => new LayoutType10{Parts = page.Parts } },
                { "11", page => new LayoutType11{Parts = page.Parts } },
                { "12", page => new LayoutType12{Parts = page.Parts } },
                { "13", page => new LayoutType13{Parts = page.Parts } },
                { "14", page => new LayoutType14{Parts = page.Parts } },
                { "15", page => new LayoutType15{Parts = page.Parts } },
                { "16", page => new LayoutType16{Parts = page.Parts } },
                { "17", page => new LayoutType17{Parts = page.Parts } }
            };


        public Page Page {
            get => (Page)this.GetValue(PageProperty);
            set => this.SetValue(PageProperty, value);
        }

        /// <summary>
        /// A change reaches only content that is a LayoutTypeBase. With no content, the value is
        /// kept and applied when Page is next set.
        /// </summary>
        public static readonly BindableProperty CellTouchEnabledProperty = BindableProperty.Create(
            propertyName: nameof(CellTouchEnabled),
            returnType: typeof(bool),
            declaringType: typeof(DataFieldLayout),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanging: null,
            propertyChanged: (bindable, oldValue, newValue) => {
                var layout = (DataFieldLayout)bindable;
                if (layout.Content is LayoutTypeBase layoutTypeBase) {
                    // When touch is on, this layout becomes the content's listener, so the
                    // content's touches arrive at OnTouch. When it is off, the link is cut.
                    if ((bool)newValue)
                        layoutTypeBase.TouchListener = layout;
                    else
                        layoutTypeBase.TouchListener = null;
                    layoutTypeBase.CellTouchEnabled = (bool)newValue;
                }
            });


        public bool CellTouchEnabled {
            get => (bool)this.GetValue(CellTouchEnabledProperty);
            set => this.SetValue(CellTouchEnabledProperty, value);
        }


        public DataFieldLayout(): base() {
        }


        #region IDataFieldCellTouchListener実装

        /// <summary>
        /// Called by the content view while cell touch is enabled. The arguments are passed on
        /// unchanged.
        /// </summary>
        public void OnTouch(string viewType, string id, string allowViewType) {
            if (TouchListener != null)
                TouchListener.OnTouch(viewType, id, allowViewType);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Makes the cleanup below run only once, however often Dispose is called.
        /// </summary>
        private bool disposedValue;

        protected virtual void Dispose(bool disposing) {
            if(!disposedValue) {
                // The disposing flag is ignored, so both paths release the content view. A full
                // garbage collection is then requested right away.
                this.Content = null;
                GC.Collect();
                disposedValue = true;
            }
        }

        public void Dispose() {
            this.Dispose(true);
        }

        #endregion
    }
}

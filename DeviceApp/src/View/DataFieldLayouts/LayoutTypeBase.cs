/*
 * Base for data-field layouts: a content view with a bindable parts array and a bindable touch
 * switch, leaving the cell list to each subclass. Changing the switch pushes the new flag and the
 * current TouchListener to every cell in Cells, so the listener has to be assigned before the
 * switch changes.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
namespace DeviceApp.View.DataFieldLayouts
{
    public abstract class LayoutTypeBase:ContentView
    {
        public static readonly BindableProperty PartsProperty = BindableProperty.Create(
            propertyName: "Parts",
            returnType: typeof(Model.DataField.Part[]),
            declaringType: typeof(LayoutTypeBase),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty CellTouchEnabledProperty = BindableProperty.Create(
            propertyName: "CellTouchEnabled",
            returnType: typeof(Boolean),
            declaringType: typeof(LayoutTypeBase),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable,oldValue,newValue)=>{
                LayoutTypeBase self = (LayoutTypeBase)bindable;
                Boolean enable = (Boolean)newValue;
                self.Cells.ForEach(cell => cell.TouchEnabled = enable);
                self.Cells.ForEach(cell => cell.TouchListener = self.TouchListener);
            }
            );
        public Model.DataField.Part[] Parts
        {
            //屬性取值
            get { return (Model.DataField.Part[])GetValue(PartsProperty); }
            //屬性設值
            set { SetValue(PartsProperty, value); }
        }
        public Boolean CellTouchEnabled
        {
            //屬性取值
            get { return (Boolean)GetValue(CellTouchEnabledProperty); }
            //屬性設值
            set { SetValue(CellTouchEnabledProperty, value); }
        }
        public IDataFieldCellTouchListener TouchListener = null;
        public abstract List<DataFieldLayoutCell> Cells { get; }
        public LayoutTypeBase()
        {
            // Bindings in derived markup resolve against this view's own Parts and
            // CellTouchEnabled.
            this.BindingContext = this;
        }
    }
}

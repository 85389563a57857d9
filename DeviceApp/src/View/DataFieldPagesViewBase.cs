/*
 * Bindable base view for a paged data-field display. It exposes item size, spacing between items,
 * the page collection, the selected index and a delay flag. Each CLR property only reads or writes
 * its BindableProperty and holds no other logic.
 */
using DeviceApp.ViewModel.Types;
using DeviceApp.Model.DataField;

using Xamarin.Forms;

using Page = DeviceApp.Model.DataField.Page;

namespace DeviceApp.View
{
    public class DataFieldPagesViewBase : Xamarin.Forms.View
    {
        /// <summary>
        /// The converter lets ItemSize be set from a string, for example in XAML.
        /// </summary>
        [TypeConverter(typeof(TypeConverters.SizeTypeConverter))]
        public Size ItemSize
        {
            get => (Size)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }
        public float InteritemSpacing
        {
            get => (float)GetValue(InteritemSpacingProperty);
            set => SetValue(InteritemSpacingProperty, value);
        }
        public RangeObservableCollection<Page> Items
        {
            get => (RangeObservableCollection<Page>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }
        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }
        public bool IsDelay
        {
            get => (bool)GetValue(IsDelayProperty);
            set => SetValue(IsDelayProperty, value);
        }
        /// <summary>
        /// Defaults to a size of 0 by 0.
        /// </summary>
        public static readonly BindableProperty ItemSizeProperty =
            BindableProperty.Create(nameof(ItemSize), typeof(Size), typeof(DataFieldPagesViewBase),
                new Size(), BindingMode.OneWay);
        public static readonly BindableProperty InteritemSpacingProperty =
            BindableProperty.Create(nameof(InteritemSpacing), typeof(float), typeof(DataFieldPagesViewBase),
                0.0f, BindingMode.OneWay);
        /// <summary>
        /// The default value creator gives each view its own new empty collection, so instances
        /// never share a default list.
        /// </summary>
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof(RangeObservableCollection<Page>), typeof(DataFieldPagesViewBase), null, BindingMode.OneWay, null, null, null, null,
                (BindableObject binable) => new RangeObservableCollection<Page>());

        /// <summary>
        /// Default -1 means no page is selected. The binding is two-way, so index changes made on
        /// the view flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(DataFieldPagesViewBase), -1, BindingMode.TwoWay);

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static readonly BindableProperty IsDelayProperty =
            BindableProperty.Create(nameof(IsDelay), typeof(bool), typeof(DataFieldPagesViewBase),
                true, BindingMode.OneWay);

    }

}

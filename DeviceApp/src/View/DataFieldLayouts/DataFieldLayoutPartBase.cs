/*
 * Base view for data field layout parts. It holds a header text, a cell size that alone fixes the
 * view's measured size, and a flag that subclasses set when a layout file names an undefined
 * field. SetHeader is a no-op here for subclasses to override.
 */
using Xamarin.Forms;

namespace DeviceApp.View.DataFieldLayouts
{
    public class DataFieldLayoutPartBase : ContentView
    {
        public static readonly BindableProperty HeaderTextProperty =
            BindableProperty.Create(
                "HeaderText",
                typeof(string),
                typeof(DataFieldLayoutPartBase),
                default(string)
            );
        public string HeaderText
        {
            get
            {
                return (string)GetValue(HeaderTextProperty);
            }
            set
            {
                SetValue(HeaderTextProperty, value);
            }
        }

        /// <summary>
        /// Defaults to C2R2, which OnMeasure turns into 79 by 63.
        /// </summary>
        public static readonly BindableProperty CellSizeProperty =
            BindableProperty.Create(
                "CellSize",
                typeof(DataFieldLayoutCellSize),
                typeof(DataFieldLayoutPartBase),
                DataFieldLayoutCellSize.C2R2
            );
        public DataFieldLayoutCellSize CellSize 
        { 
            get
            {
                return (DataFieldLayoutCellSize)GetValue(CellSizeProperty);
            }
            set
            {
                SetValue(CellSizeProperty, value);
            }
        }

        /// <summary>
        /// レイアウトファイルに未定義のフィールドがある場合
        /// </summary>
        public bool UnknownDataField { get; protected set; }

        public DataFieldLayoutPartBase() : base()
        {
            // Bindings in subclass content resolve against this view's own properties, such as
            // HeaderText and CellSize, without any outside context.
            BindingContext = this;
        }

        public virtual void SetHeader(CacheDataProvider.LABEL_PATTERN pattern)
        {

        }

        /// <summary>
        /// Ignores the constraints and returns a fixed size. The width is 40 times the number after
        /// C, minus 1, and the height is 32 times the number after R, minus 1. For example, C3R4
        /// gives 119 by 127.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            switch ( CellSize )
            {
                case DataFieldLayoutCellSize.C2R2:
                    return new SizeRequest(new Size(79, 63));
                case DataFieldLayoutCellSize.C3R2:
                    return new SizeRequest(new Size(119, 63));
                case DataFieldLayoutCellSize.C3R4:
                    return new SizeRequest(new Size(119, 127));
                case DataFieldLayoutCellSize.C4R4:
                    return new SizeRequest(new Size(159, 127));
                case DataFieldLayoutCellSize.C6R4:
                    return new SizeRequest(new Size(239, 127));
                case DataFieldLayoutCellSize.C6R8:
                    return new SizeRequest(new Size(239, 255));
            }

            // Values without a case are measured normally by ContentView.
            return base.OnMeasure(widthConstraint, heightConstraint);
        }

    }
}

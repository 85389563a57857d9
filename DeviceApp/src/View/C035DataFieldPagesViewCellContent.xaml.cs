/*
 * Hosts one page's data-field layout inside a container and keeps that layout centred horizontally
 * at a fixed 240:320 width-to-height ratio whenever the container is resized. The constructor
 * wires the resize handler and hands the touch listener to the layout created by
 * InitializeComponent. Dispose tears the view down once, then marks it disposed.
 */
using DeviceApp.Model;
using DeviceApp.Model.DataField;
using DeviceApp.View.DataFieldLayouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C035DataFieldPagesViewCellContent : ContentView
    {
        public DeviceApp.Model.DataField.Page Page { get; }

        bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing, so the layout is disposed only
            // once.
            if (!disposedValue)
            {
                Parent = null;

                // Children are cleared before the layout is disposed, so the container no longer
                // holds a disposed view.
                layoutContainer.Children.Clear();
                dataFieldLayout.Dispose();
                dataFieldLayout = null;
                Content = null;

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public C035DataFieldPagesViewCellContent(Element element, DeviceApp.Model.DataField.Page page, IDataFieldCellTouchListener touchListener)
        {
            Parent = element;
            Page = page;

            // Binding to itself lets the XAML bind to the Page property.
            BindingContext = this;
            InitializeComponent();

            // NOTE: 下記イベントはPage側で解除するため、解除処理は実装しない。
            // NOTE: ※The following event is canceled on the Page side, so we do not implement cancel processing.
            container.SizeChanged += (sender, e) =>
            {
                object margin;
                // The cast below throws if the resource is missing or is not a Thickness, because
                // margin stays null.
                Application.Current.Resources.TryGetValue("DataFieldLayoutFocusInnerBorderMargin", out margin);
                var inner_border_marign = (Thickness)margin;

                object width;
                Application.Current.Resources.TryGetValue("DataFieldLayoutGridBorderWidth", out width);
                var grid_border = (double)width;

                // NOTE: 入力内容によって、黒帯背景の縦横比が変化する
                // NOTE: The aspect ratio of the black belt background changes depending on the input contents.
                var layout_width = (container.Height - inner_border_marign.VerticalThickness - grid_border) * (240.0 / 320.0) + inner_border_marign.HorizontalThickness + grid_border;

                // ※AbsoluteLayout.bounds
                // x 親ビュー左辺からの息子子の左辺までの距離
                // y 親ビュー上辺からの息子子の上辺までの距離
                // w 息子子の幅
                // h 息子子の高さ
                var layouBounds = new Rectangle((container.Width - layout_width) / 2, 0, layout_width, container.Height);

                // ※xまたはyに負の値を設定していると、以下処理を行うこと
                AbsoluteLayout.SetLayoutFlags(layoutContainer, AbsoluteLayoutFlags.None);

                AbsoluteLayout.SetLayoutBounds(layoutContainer, layouBounds);
            };

            // dataFieldLayout exists only after InitializeComponent, so this assignment must come
            // after it.
            dataFieldLayout.TouchListener = touchListener;
        }
    }
}

/*
 * Hosts a data field layout for one page and keeps it centred inside its container at a fixed
 * 240:320 width-to-height ratio, recomputing the bounds whenever the container resizes, using
 * border sizes read from application resources. Dispose detaches the view from its parent and
 * disposes the inner layout once.
 */
using DeviceApp.Model;
using DeviceApp.Model.DataField;

namespace DeviceApp.View
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class C030DataFieldPagesViewCellContent : Xamarin.Forms.ContentView
    {
        private bool disposedValue = false;

        public Page Page { get; }

        public C030DataFieldPagesViewCellContent(Xamarin.Forms.Element element, Page page)
        {
            this.Parent = element;
            this.Page = page;
            // The view is its own binding context, so the XAML can bind to its properties such as
            // Page.
            this.BindingContext = this;

            this.InitializeComponent();

            //Scale DatafieldLayout to fill parent
            this.container.SizeChanged += delegate
            {
                // Both resources must exist with these types, or the casts below throw.
                Xamarin.Forms.Application.Current.Resources.TryGetValue("DataFieldLayoutFocusInnerBorderMargin", out object margin);
                var inner_border_thickness = (Xamarin.Forms.Thickness)margin;

                Xamarin.Forms.Application.Current.Resources.TryGetValue("DataFieldLayoutGridBorderWidth", out object width);
                var gridborder_width = (double)width;

                // For example, height 400, vertical and horizontal thickness 8 and border 2 give
                // (400-8-2)*240/320+8+2 = 302.5.
                var layout_width = (this.container.Height - (inner_border_thickness.VerticalThickness) - gridborder_width)
                                        * 240 / 320 //Aspect ratio
                                        + (inner_border_thickness.HorizontalThickness)
                                        + gridborder_width;
                var rect = new Xamarin.Forms.Rectangle((this.container.Width - layout_width) / 2, 0, layout_width, this.container.Height);
                // Flag None makes the bounds absolute units rather than proportions.
                Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(this.layoutContainer, Xamarin.Forms.AbsoluteLayoutFlags.None);
                Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(this.layoutContainer, rect);
            };
        }

        protected virtual void Dispose(bool disposing)
        {
            // This guard makes later Dispose calls do nothing.
            if (disposedValue == false)
            {
                this.Parent = null;
                // The layout is removed from the visual tree before it is disposed.
                this.layoutContainer.Children.Clear();
                this.dataFieldLayout.Dispose();
                this.dataFieldLayout = null;
                this.Content = null;

                this.disposedValue = true;
            }
        }

        public void Dispose() => this.Dispose(true);
    }
}

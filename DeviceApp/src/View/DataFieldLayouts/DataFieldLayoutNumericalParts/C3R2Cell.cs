namespace DeviceApp.View.DataFieldLayouts.DataFieldLayoutNumericalParts {
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C3R2Cell : NumericalView
    {
        public C3R2Cell()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Shows exactly one of the two headers; both start hidden in the XAML, so nothing
        /// header-wise appears until this runs. Any pattern other than PATTERN1 falls to the
        /// compound header.
        /// </summary>
        public override void SetHeader(CacheDataProvider.LABEL_PATTERN pattern) {
            if (pattern == CacheDataProvider.LABEL_PATTERN.PATTERN1) {
                // Assigning here replaces the XAML bindings with the values current at this call,
                // so later changes are not shown until the next call.
                this.SimpleHeader.LabelText = this.HeaderText;
                this.SimpleHeader.OptionLabelText = this.OptionLabel;
                this.SimpleHeader.SubLabelText = this.SubLabel;
                this.SimpleHeader.UnitText = this.Unit;

                this.SimpleHeader.IsVisible = true;
                this.Header.IsVisible = false;
            } else {
                this.Header.LabelText = this.HeaderText;
                this.Header.OptionLabelText = this.OptionLabel;
                this.Header.SubLabelText = this.SubLabel;
                this.Header.UnitText = this.Unit;

                this.SimpleHeader.IsVisible = false;
                this.Header.IsVisible = true;
            }
        }
    }
}

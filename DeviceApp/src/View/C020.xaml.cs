/*
 * Shows a settings page for language, time zone, 24-hour format, date format and measurement
 * units, backed by a C020ViewModel that gets the page's Navigation. It also fills the shared
 * Definitions jump map, pairing each section's localized label with its element, and hands over
 * this page's scroll view. Appearing and disappearing are forwarded to the view model's attach and
 * detach hooks.
 */
namespace DeviceApp.View {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class C020 : global::DeviceApp.View.CycleComputerWizardPage {
        
        public C020() {
            this.InitializeComponent();
            this.BindingContext = new DeviceApp.ViewModel.C020ViewModel(this.Navigation);
        }
        
        protected override void RegisteredJumpToDefinition() {
            // Each call replaces the whole map. The initializer adds entries one by one, so two
            // resource strings with identical text would throw ArgumentException.
            Definitions.JumpToDictionary = new global::System.Collections.Generic.Dictionary<string, global::Xamarin.Forms.Element>() {
                    {
                        global::DeviceApp.Resource.AppResources.C020Language,
                        this.Language},
                    {
                        global::DeviceApp.Resource.AppResources.C020AutoTimeZone,
                        this.AutoTimeZone},
                    {
                        global::DeviceApp.Resource.AppResources.TimeZone,
                        this.TimeZone},
                    {
                        global::DeviceApp.Resource.AppResources.Msg_24HourFormat,
                        this.Hour24Format},
                    {
                        global::DeviceApp.Resource.AppResources.DateFormat,
                        this.DateFormat},
                    {
                        global::DeviceApp.Resource.AppResources.measurement_unit,
                        this.MeasureUnits}};
            // Stored together with the map it was filled with.
            Definitions.ScrollViewForJumpTo = this.scrollView;
        }
        
        protected override void OnAppearing() {
            // The "as" cast yields null, and the call throws, if BindingContext was replaced by
            // another type.
            base.OnAppearing();
            (this.BindingContext as DeviceApp.ViewModel.C020ViewModel).OnAttachView();
        }
        
        protected override void OnDisappearing() {
            base.OnDisappearing();
            (this.BindingContext as DeviceApp.ViewModel.C020ViewModel).OnDetachView();
        }
    }
}

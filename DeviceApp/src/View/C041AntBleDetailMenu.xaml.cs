using DeviceApp.ViewModel;
using DeviceApp.View.Controls;
using DeviceApp.Resource;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DeviceApp.View
{
    /**
     * <summary>
     * C041AntBleDetailMenu
     * </summary>
     */
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C041AntBleDetailMenu : ControlAppContentPage
    {
        private readonly C041ViewModelBase viewModel;

        /**
         * Constructor <br>
         * <br>
         * [Parameters] <br>
         * - BikeAntPlusSensor antPlusSensor : センサ情報 <br>
         * [Return] <br>
         * n/a <br>
         */
        public C041AntBleDetailMenu(DeviceApp.Model.CycleComputer.Config.Bikes.BikeAntPlusSensor antPlusSensor)
        {
            InitializeComponent();

            // The page only holds the base type, so lifecycle calls go through C041ViewModelBase;
            // the ANT/BLE-specific behaviour lives in C041ViewModelAntBle.
            this.viewModel = new C041ViewModelAntBle(this.Navigation, antPlusSensor);

            // Set after the view model exists, since the XAML bindings (Title, IsConnected,
            // commands) resolve against this context.
            this.BindingContext = this.viewModel;
        }

        /**
         * ライフサイクル：OnAppearing <br>
         * @see Xamarin.Forms.Page#OnAppearing <br>
         * <br>
         * [Parameters] <br>
         * n/a <br>
         *  <br>
         * [Return] <br>
         * n/a <br>
         */
		protected override void OnAppearing()
		{
            base.OnAppearing();
            // Registration lets the app forward OnResume and OnSleep to this page while it is
            // visible; it is undone in OnDisappearing.
            App.RegisterLifeCycle(this);
            this.viewModel.OnAppearing();
		}

        /**
         * ライフサイクル：OnDisappearing <br>
         * @see Xamarin.Forms.Page#OnDisappearing <br>
         * <br>
         * [Parameters] <br>
         * n/a <br>
         *  <br>
         * [Return] <br>
         * n/a <br>
         */
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Unregister before notifying the view model so no resume or sleep call reaches a page
			// that has left the screen.
			App.UnregisterLifeCycle(this);
            this.viewModel.OnDisappearing();
		}

        /**
         * 復帰 <br>
         * <br>
         * [Parameters] <br>
         * n/a <br>
         *  <br>
         * [Return] <br>
         * n/a <br>
         */
        public override void OnResume()
        {
            base.OnResume();
            this.viewModel.OnResume();
        }

        /**
         * 休止 <br>
         * <br>
         * [Parameters] <br>
         * n/a <br>
         *  <br>
         * [Return] <br>
         * n/a <br>
         */
        public override void OnSleep()
        {
            base.OnSleep();
            this.viewModel.OnSleep();
        }
    }
}

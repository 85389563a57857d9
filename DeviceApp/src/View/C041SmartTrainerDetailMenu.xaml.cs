/*
 * Shows the detail menu for one smart trainer sensor by building a smart-trainer view model from
 * the page's Navigation and that sensor, setting it as the binding context, and forwarding the
 * page's appear, disappear, resume and sleep events to it.
 */
using DeviceApp.Model.CycleComputer.Config.Bikes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class C041SmartTrainerDetailMenu : ControlAppContentPage
    {
        readonly ViewModel.C041ViewModelBase viewModel = null;
        public C041SmartTrainerDetailMenu(BikeSmartTrainerSensor smartTrainer)
		{
            // Creates the XAML-defined elements first, so the BindingContext set below flows to
            // them.
            InitializeComponent();

            // Stored under its base type, so the lifecycle calls below go through
            // C041ViewModelBase.
            this.viewModel = new ViewModel.C041ViewModelSmartTrainer(this.Navigation, smartTrainer);
            this.BindingContext = this.viewModel;
        }

        // ページ出現時の処理
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // ライフサイクルの使用登録
            App.RegisterLifeCycle(this);

            // The view model is notified only after the base class and the App registration have
            // run.
            this.viewModel.OnAppearing();
        }

        // ページ消失時の処理
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // ライフサイクルの使用登録を外す
            App.UnregisterLifeCycle(this);

            this.viewModel.OnDisappearing();
        }

        /// <summary>
        /// 再開時の処理
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            this.viewModel.OnResume();
        }

        /// <summary>
        /// 停止時の処理
        /// </summary>
        public override void OnSleep()
        {
            base.OnSleep();

            this.viewModel.OnSleep();
        }
    }
}

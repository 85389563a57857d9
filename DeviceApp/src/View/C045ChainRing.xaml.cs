/*
 * Page for a BikeChainRing that builds its XAML layout, then binds it to a C045ChainRingViewModel
 * created from the chain ring passed to the constructor.
 */
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View {
    /// <summary>
    /// ChainRingの壱Hを行うページ
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C045ChainRing : ControlAppContentPage
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public C045ChainRing(DeviceApp.Model.CycleComputer.Config.Bikes.BikeChainRing c)
        {
            // Creates the page's controls from XAML before the binding context is set.
            InitializeComponent();
            // The XAML bindings read their values from this view model.
            BindingContext = new C045ChainRingViewModel(c);
        }

    }
}

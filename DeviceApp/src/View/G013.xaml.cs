/*
 * Builds a XAML page whose view model gets the page's navigation and a read-only list of names,
 * then passes the page's appearing and disappearing events to that view model.
 */
using System.Collections.Generic;
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class G013 : ControlAppContentPage
    {
        public G013(IReadOnlyList<string> uploadedTrainingMenuFileNameList)
        {
            InitializeComponent();
            // The appearing and disappearing handlers cast BindingContext back to G013ViewModel,
            // so replacing it with another type would break them.
            BindingContext = new G013ViewModel(Navigation, uploadedTrainingMenuFileNameList);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            (BindingContext as G013ViewModel).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            (BindingContext as G013ViewModel).OnDisappearing();
        }
    }
}

/*
 * Backs a Xamarin.Forms page by making a new C050ViewModel its binding context, registering three
 * named elements and the scroll view as jump targets, and telling the view model when the page
 * appears or disappears.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DeviceApp.ViewModel;

using DeviceApp.Resource;


namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C050 : ControlAppContentPage
    {
        public C050()
        {
            InitializeComponent();

            this.BindingContext = new ViewModel.C050ViewModel();
        }

        protected override void RegisteredJumpToDefinition()
        {
            // Keys are localized AppResources strings, so lookups must use those same values;
            // assigning a new dictionary replaces whatever was registered before.
            Definitions.JumpToDictionary = new Dictionary<string, Element>
            {
                {AppResources.AutoUpload, AutoUpload},
                {AppResources.TrainingMenuSync, TrainingMenuSync},
                {AppResources.ParameterSync, ParameterSync},
            };

            Definitions.ScrollViewForJumpTo = scrollView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            (BindingContext as C050ViewModel).OnAttachView();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            (BindingContext as C050ViewModel).OnDetachView();
        }

    }
}

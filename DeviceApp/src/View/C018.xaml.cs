/*
 * Page adds a Close toolbar button that pops this modal page through NavigationU, passing a
 * callback that calls WizardManage.SendFinishInitializedAsync and then WizardManage.EndWizard.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Resource;
using DeviceApp.ViewModel;
using DeviceApp.Model;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C018 : CycleComputerWizardPage
    {
        public C018()
        {
            InitializeComponent();

            var finishItem = new ToolbarItem
            {
                Text = AppResources.Close,
                Priority = 1
            };
            finishItem.Clicked += async (s, e) =>
            {  
                await NavigationU.SafePopModalAsync(Navigation, typeof(C018), true, async () =>
                {      
                    // Awaited, so EndWizard runs only after the finish call completes.
                    await WizardManage.SendFinishInitializedAsync();
                    WizardManage.EndWizard();
                });
            };
            // Inserting at index 0 puts Close ahead of any toolbar items already declared.
            ToolbarItems.Insert(0, finishItem);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A new view model is built on each appearance, so bound state does not carry over
            // between displays.
            BindingContext = new C018ViewModel(Navigation);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}

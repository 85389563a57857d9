using Xamarin.Forms;
using CycleComputer = DeviceApp.Model.CycleComputer.CycleComputer;
using CycleComputerEventArgs = DeviceApp.Model.CycleComputer.CycleComputerEventArgs;
using CacheDataProvider;
using DeviceApp.Model;
using DeviceApp.Resource;

namespace DeviceApp.View
{
    public class CycleComputerWizardPage : ControlAppContentPage
    {
        /// <summary>
        /// Any state other than CONNECTED ends the running setup, alerts the user and leaves the
        /// setup pages.
        /// </summary>
        public virtual void ChangeConnectionState(object sender, CycleComputerEventArgs e)
        {
            if (e.State != DEVICE_STATUS.CONNECTED)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    WizardManage.EndWizard();
                    await DisplayAlert("", AppResources.CA600DisconnectWizardEnds, AppResources.OK);
                    // Setup shown modally is dismissed as a modal; otherwise the stack goes back
                    // to its root.
                    if (Navigation.ModalStack.Count > 0)
                    {
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        await Navigation.PopToRootAsync();
                    }
                });
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribes only while setup runs; if setup ends while this page is visible,
            // OnDisappearing skips the removal and the handler stays attached.
            if (WizardManage.IsWizardRunning)
            {
                WizardManage.TargetCycleComputer.ChangeConnectionStateEvent += ChangeConnectionState;
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (WizardManage.IsWizardRunning)
            {
                WizardManage.TargetCycleComputer.ChangeConnectionStateEvent -= ChangeConnectionState;
            }
        }
    }
}

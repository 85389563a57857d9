/*
 * Base for setup-wizard pages. While a wizard is running, the page watches the target cycle
 * computer's connection state. Any state other than connected ends the wizard and shows an alert.
 * The page then closes a modal page if one is open, or otherwise returns to the root page.
 */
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
        private CycleComputer subscribedCycleComputer;

        public virtual void ChangeConnectionState(object sender, CycleComputerEventArgs e)
        {
            // Only the connected state is ignored; every other state ends the wizard.
            if (e.State != DEVICE_STATUS.CONNECTED)
            {
                // Ending the wizard, the alert and the navigation are posted to the main thread
                // and run in that order.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    WizardManage.EndWizard();
                    await DisplayAlert("", AppResources.CA600DisconnectWizardEnds, AppResources.OK);
                    // A wizard shown modally is closed as a whole; otherwise the navigation stack
                    // returns to its root.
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
            // Subscribes only while setup runs; the subscribed computer is kept so that
            // OnDisappearing removes the handler even if setup has ended meanwhile.
            if (WizardManage.IsWizardRunning)
            {
                subscribedCycleComputer = WizardManage.TargetCycleComputer;
                subscribedCycleComputer.ChangeConnectionStateEvent += ChangeConnectionState;
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (subscribedCycleComputer != null)
            {
                subscribedCycleComputer.ChangeConnectionStateEvent -= ChangeConnectionState;
                // A null field means no handler is attached, so a later disappearing skips the
                // removal.
                subscribedCycleComputer = null;
            }
        }
    }
}

/*
 * Bindable state for a device list screen: the device rows and whether the activity indicator
 * spins.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using DeviceApp.View;


namespace DeviceApp.ViewModel.Types
{
    public class G005Data : INotifyPropertyChanged
    {
        private bool activityIndicatorIsRunning;

        /// <summary>
        /// Has no change notification; the collection reports its own item changes, but assigning a
        /// new collection is not announced.
        /// </summary>
        public ObservableCollection<DeviceListData> ListData { get; set; }

        public bool ActivityIndicatorIsRunning
        {
            get
            {
                return activityIndicatorIsRunning;
            }
            set
            {
                // Only a real change raises PropertyChanged.
                if (activityIndicatorIsRunning != value)
                {
                    activityIndicatorIsRunning = value;
                    OnPropertyChanged(nameof(ActivityIndicatorIsRunning));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

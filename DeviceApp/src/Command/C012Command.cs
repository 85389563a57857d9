using System;
using System.Windows.Input;
using DeviceApp.View;

namespace DeviceApp.Commands
{
    /// <summary>
    /// --- C-012
    /// </summary>
    public class C012Command : ICommand
    {
        #region Override ICommand

        #pragma warning disable CS0067 // ↓使用しない
        /// <summary>
        /// Declared only to satisfy ICommand; never raised, since CanExecute never changes.
        /// </summary>
        public event EventHandler CanExecuteChanged;
        #pragma warning restore CS0067


        public bool CanExecute(object parameter)
        {
            // ↓ボタンを常にタップ可能
            return true;
        }

        public void Execute(object parameter)
        {
            // A Continent parameter opens C013 for its code; any other parameter type passes null.
            _ = NavigationU.SafePushAsync(Xamarin.Forms.Application.Current.MainPage.Navigation, new C013((parameter as CacheDataProvider.Map.Continent)?.Code));
        }

        #endregion
    }
}

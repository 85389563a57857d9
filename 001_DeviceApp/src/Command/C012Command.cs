using System;
using System.Windows.Input;
using DeviceApp.View;

namespace DeviceApp.Command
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
            // A Continent parameter opens C013 for it; any other parameter type passes null.
            NavigationU.PushPage_Defult(null, new C013(parameter as DeviceApp.Model.ContinentManage.Continent));
        }

        #endregion
    }
}

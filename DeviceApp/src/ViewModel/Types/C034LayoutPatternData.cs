/*
 * Bindable selection state for one layout pattern, pairing a selected flag with the checkbox image
 * shown for it.
 */
using System.ComponentModel;

namespace DeviceApp.ViewModel.Types
{
    /**
     * @brief      Data Bindingを行うためのクラスです
     */
    public class C034LayoutPatternData : INotifyPropertyChanged
    {
        private bool isSelectedLayoutPattern;
        private string checkBoxImage;
        /**
         * @brief    プロパティ変更通知イベント
         */
        public event PropertyChangedEventHandler PropertyChanged;
        /**
         * @brief    レイアウトパターンの選択状態
         */
        public bool IsSelectedLayoutPattern
        {
            get
            {
                return isSelectedLayoutPattern;
            }
            set
            {
                // Only a real change acts, so setting the same value raises no events; the image
                // is swapped first, so CheckBoxImage's notification fires before
                // IsSelectedLayoutPattern's.
                if (this.isSelectedLayoutPattern != value)
                {
                    this.isSelectedLayoutPattern = value;
                    this.CheckBoxImage = isSelectedLayoutPattern ? "p0027_box.png" : "p0026_box.png";
                    this.OnPropertyChanged(nameof(IsSelectedLayoutPattern));
                }
            }
        }
        /**
         * @brief    チェックボックスの画像の読み取りと設定
         * @return   checkBoxImage : 現在の状態に合わせたチェックボックスの画像
         */
        public string CheckBoxImage
        {
            get
            {
                return checkBoxImage;
            }
            set
            {
                // Strings are compared by value, so reassigning the same image name raises no
                // notification.
                if (this.checkBoxImage != value)
                {
                    this.checkBoxImage = value;
                    this.OnPropertyChanged(nameof(CheckBoxImage));
                }
            }
        }
        /**
         * @brief    プロパティ変更の通知
         */
        protected void OnPropertyChanged(string propertyName)
        {
            // Raises PropertyChanged with this object as sender; with no handler attached nothing
            // is raised.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

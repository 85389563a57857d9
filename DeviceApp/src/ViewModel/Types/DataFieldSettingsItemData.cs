/*
 * Base bindable state for a row in the data field settings lists: its name, kind, indent, an
 * expandable pull-down arrow, a checkbox and a gray-out state. Each setter raises PropertyChanged
 * only when the value really changes. Some setters also update a dependent property: opening swaps
 * the arrow image, checking swaps the checkbox image, and disabling taps grays the row out.
 */
using System.ComponentModel;
using DeviceApp.Model.DataField;
using Xamarin.Forms;

namespace DeviceApp.ViewModel.Types
{
    public class DataFieldSettingsItemData : INotifyPropertyChanged
    {
        protected static readonly string ArrowDown = "p0015_icon.png";
        protected static readonly string ArrowUp = "p0016_icon.png";
        protected static readonly string CheckOffImage = "p0026_box.png";
        protected static readonly string CheckOnImage = "p0027_box.png";
        /// <summary>
        /// The initial images match the initial closed and unchecked state, so no setter has to run
        /// before the first display.
        /// </summary>
        private string pullDownArrowImage = ArrowDown;
        private string itemName;
        private bool isOpened;
        private string checkBoxImage = CheckOffImage;
        private bool isChecked;
        private bool isGrayOut;
        private bool isEnableTapped = true;


        public System.Nullable<DATA_FIELD_NUMBER> DataCategory { get;set;}
        public string DataFieldsType { get;set;}

        /// <summary>
        /// ItemType and Indent raise no change events, so bindings see only the values present when
        /// they first read them.
        /// </summary>
        public ItemType ItemType { get; set; }
        public int Indent { get; set; }

        public string ItemName
        {
            get
            {
                return itemName;
            }
            set
            {
                if (itemName != value)
                {
                    itemName = value;
                    OnPropertyChanged(nameof(ItemName));
                }
            }
        }
        public bool OnlyTop { get; set; }

        public bool IsOpened
        {
            get
            {
                return isOpened;
            }
            set
            {
                // The arrow image is set before IsOpened is announced, so a listener reacting to
                // IsOpened already sees the new image.
                if (isOpened != value)
                {
                    isOpened = value;
                    PullDownArrowImage = isOpened ? ArrowUp : ArrowDown;
                    OnPropertyChanged(nameof(IsOpened));
                }
            }
        }

        public string PullDownArrowImage
        {
            get
            {
                return pullDownArrowImage;
            }
            set
            {
                if (pullDownArrowImage != value)
                {
                    pullDownArrowImage = value;
                    OnPropertyChanged(nameof(PullDownArrowImage));
                }
            }
        }

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    // Like IsOpened, the image follows the flag: true shows CheckOnImage and false
                    // shows CheckOffImage.
                    CheckBoxImage = isChecked ? CheckOnImage : CheckOffImage;
                    OnPropertyChanged(nameof(IsChecked));
                }
            }
        }

        public string CheckBoxImage
        {
            get
            {
                return checkBoxImage;
            }
            set
            {
                if (checkBoxImage != value)
                {
                    checkBoxImage = value;
                    OnPropertyChanged(nameof(CheckBoxImage));
                }
            }
        }
        /// <summary>
        /// Gray-out dims the label and the icon to the same fractional opacity; otherwise both are
        /// fully opaque.
        /// </summary>
        public double LabelOpacity => IsGrayOut ? 0.30196078431372547 : 1;
        public double IconOpacity => IsGrayOut ? 0.30196078431372547 : 1;
        public bool IsGrayOut
        {
            get
            {
                return isGrayOut;
            }
            set
            {
                // LabelOpacity and IconOpacity are computed, so their notifications are raised
                // here by hand or bindings would keep the old opacity.
                if (isGrayOut != value)
                {
                    isGrayOut = value;
                    OnPropertyChanged(nameof(IsGrayOut));
                    OnPropertyChanged(nameof(LabelOpacity));
                    OnPropertyChanged(nameof(IconOpacity));
                }
            }
        }

        public bool IsEnableTapped
        {
            get
            {
                return isEnableTapped;
            }
            set
            {
                if (isEnableTapped != value)
                {
                    isEnableTapped = value;
                    // Gray-out is set to the opposite of this flag: false grays the row and true
                    // restores full opacity.
                    IsGrayOut = !value;
                    OnPropertyChanged(nameof(IsEnableTapped));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The sender is this item; nothing is raised when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

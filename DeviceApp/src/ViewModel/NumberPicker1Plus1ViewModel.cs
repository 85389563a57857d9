/*
 * Splits a one-decimal number across two picker wheels, checks the combined value against Min and
 * Max whenever either wheel changes, and reports the choice through MessagingCenter. The
 * constructor sets the bounds, builds both wheel lists, then clamps and splits the starting text
 * through the property setters, so the range check runs at once. Each command sends a result under
 * SendMessage and then removes Popup. Neither of those is set here, so they must be assigned
 * before a command runs.
 */
namespace DeviceApp.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Input;
    using DeviceApp.Resource;
    using DeviceApp.View.Popup;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;

    /// <summary>
    /// Picks a value with one decimal from two wheels, whole part and tenths, and disables Update
    /// while the sum is outside Min to Max.
    /// </summary>
    public class NumberPicker1Plus1ViewModel : INotifyPropertyChanged
    {
        public ICommand CancelCommand { get; }

        public ICommand UpdateCommand { get; }

        /// <summary>
        /// Both commands remove this page.
        /// </summary>
        public PopupPage Popup;

        private IList<string> _NumberPlace1List;
        private IList<string> _NumberPlace2List;
        /// <summary>
        /// Writing these public fields directly skips ProcessNumber and raises no change event.
        /// </summary>
        public Int32 _NumberPlace1Value;
        public Int32 _NumberPlace2Value;

        private string _PopTitle;
        public string PopTitle
        {
            get { return _PopTitle; }
            set
            {
                if (_PopTitle != value)
                {
                    _PopTitle = value;
                    this.OnPropertyChanged("PopTitle");
                }
            }
        }

        private string _PopUnit;
        public string PopUnit
        {
            get { return _PopUnit; }
            set
            {
                if (_PopUnit != value)
                {
                    _PopUnit = value;
                    this.OnPropertyChanged("PopUnit");
                    // PopUnitIsVisible is derived from PopUnit, so its change is raised here as
                    // well.
                    this.OnPropertyChanged("PopUnitIsVisible");
                }
            }
        }

        public bool PopUnitIsVisible
        {
            get { return !string.IsNullOrEmpty(PopUnit); }
        }

        public Int32 NumberPlace1Value
        {
            get
            {
                return this._NumberPlace1Value;
            }
            set
            {
                // ProcessNumber always returns the value it is given, so the setter runs only for
                // the range check and its update of BtnEnable and CautionText.
                this._NumberPlace1Value = this.ProcessNumber(value, this._NumberPlace1Value, "NumberPlace1Value");
                OnPropertyChanged("NumberPlace1Value");
            }
        }

        public Int32 NumberPlace2Value
        {
            get
            {
                return this._NumberPlace2Value;
            }
            set
            {
                this._NumberPlace2Value = ProcessNumber(value, this._NumberPlace2Value, "NumberPlace2Value");
                OnPropertyChanged("NumberPlace2Value");
            }
        }

        public IList<string> NumberPlace1List
        {
            get { return _NumberPlace1List; }
            set
            {
                _NumberPlace1List = value;
                OnPropertyChanged("NumberPlace1List");
            }
        }

        public IList<string> NumberPlace2List
        {
            get { return _NumberPlace2List; }
            set
            {
                _NumberPlace2List = value;
                OnPropertyChanged("NumberPlace2List");
            }
        }

        /// <summary>
        /// The position string tells which part is new; the other part is read from its stored
        /// property, and an unknown position throws NotSupportedException. For example, with Max
        /// 99.9 and tenths 5, setting the whole part to 100 gives 100.5 and disables Update.
        /// </summary>
        public Int32 ProcessNumber(Int32 value, Int32 old, string position)
        {
            var valueSum = 0.0f;
            switch (position)
            {
                case "NumberPlace1Value":
                    // Combined value e.g. place1 12 and place2 3 gives 12.3.
                    valueSum = value + this.NumberPlace2Value / 10.0f;
                    break;
                case "NumberPlace2Value":
                    valueSum = this.NumberPlace1Value + value / 10.0f;
                    break;
                default:
                    throw new NotSupportedException();
            }

            // Both bounds are inclusive, so a sum equal to Min or Max passes.
            if (valueSum > this.Max || valueSum < this.Min)
            {
                this.SetUpdateDisable(this.ErrMsg);
                // An out-of-range value is still stored; only the Update button is disabled and
                // the range message shown.
                return value;
            }

            this.SetUpdateEnable();
            return value;
        }

        /// <summary>
        /// Default upper bound used until the constructor sets Max.
        /// </summary>
        private float _max = 9999.9f;
        public float Max { get => _max; set => _max = value; }
        public float Min { get; set; }

        /// <summary>
        /// Shows the range as Min and Max joined by a wave dash, using the default float text.
        /// </summary>
        private string ErrMsg => AppResources.RangeOfTheValidValues + Environment.NewLine + this.Min + "～" + this.Max;

        private string _cautionText;

        public string CautionText
        {
            get { return _cautionText; }
            set
            {
                _cautionText = value;
                OnPropertyChanged("CautionText");
            }
        }

        private bool _btnEnable;
        public bool BtnEnable
        {
            get { return _btnEnable; }
            set
            {
                // Change events are raised only when the value actually changes.
                if (_btnEnable != value)
                {
                    _btnEnable = value;
                    OnPropertyChanged("BtnEnable");
                }
            }
        }

        public string SendMessage { get; set; }

        public NumberPicker1Plus1ViewModel(string value, float min, float max)
        {
            this.CancelCommand = new Command(() =>

                {
                    // Cancel sends a default-constructed result that carries no values.
                    MessagingCenter.Send(this, this.SendMessage, new NumberPicker1Plus1.NumberPicker1Plus1Result());
                    // The removal is not awaited, so the command returns before the popup is gone.
                    PopupNavigation.Instance.RemovePageAsync(this.Popup);
                });

            this.UpdateCommand = new Command(() =>
                {
                    // The values are sent as they stand; no range check is made here.
                    MessagingCenter.Send(
                        this,
                        this.SendMessage,
                        new NumberPicker1Plus1.NumberPicker1Plus1Result(
                            this.NumberPlace1Value,
                            this.NumberPlace2Value));
                    PopupNavigation.Instance.RemovePageAsync(this.Popup);
                });

            // Max and Min must be set before the values below, since setting them runs the range
            // check.
            this.Max = max;
            this.Min = min;

            var NumberPlace1 = new List<string>();
            // Whole-part wheel runs from 0 to the truncated max, e.g. max 99.9 gives 0 to 99.
            for (var i = 0; i <= (int)max; i++)
            {
                NumberPlace1.Add(i.ToString());
            }

            // The list always starts at 0, so whole numbers below Min still appear on the wheel.
            NumberPlace1List = NumberPlace1;

            var NumberPlace2 = new List<string>();
            // The tenths wheel always runs from 0 to 9.
            for (var i = 0; i < 10; i++)
            {
                NumberPlace2.Add(i.ToString());
            }

            NumberPlace2List = NumberPlace2;

            // float.Parse uses the current culture, so the text must use its decimal separator;
            // out-of-range input is clamped.
            var targetValue = float.Parse(value);
            if (targetValue < this.Min)
            {
                targetValue = min;
            }
            else if (this.Max < targetValue)
            {
                targetValue = max;
            }

            // The last character of the one-decimal text is the tenths digit, e.g. 12.34 formats
            // as "12.3" and gives 3.
            var values = string.Format("{0:.0}", targetValue);
            // The cast truncates the parsed text, e.g. "12.3" gives 12. The check run here still
            // sees the tenths as 0.
            NumberPlace1Value = (int)float.Parse(values);
            // Setting the tenths last makes the final range check use both parts of the starting
            // value.
            NumberPlace2Value = int.Parse(values[values.Length - 1].ToString());
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the handler to a local keeps a concurrent unsubscribe from clearing it
            // between the null check and the call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        private void SetUpdateEnable()
        {
            // Two blank lines keep the caution area the same height as an error message.
            this.CautionText = " " + Environment.NewLine + " ";
            this.BtnEnable = true;
        }

        private void SetUpdateDisable(string message = "")
        {
            // The default empty message clears the caution text.
            this.CautionText = message;
            this.BtnEnable = false;
        }
    }
}

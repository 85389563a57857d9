/*
 * Shows a popup for entering a number with one whole digit and one tenths digit.
 * NumberPicker1Plus1ViewModel gets the initial value string, the float limits, the title, unit,
 * message text and a reference back to this page. NumberPicker1Plus1Result turns two digit indexes
 * into the chosen value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

using DeviceApp.ViewModel;
using System.Net.Http;

namespace DeviceApp.View.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NumberPicker1Plus1 : PopupPage 
    {
        NumberPicker1Plus1ViewModel ModelView;

        public class NumberPicker1Plus1Result
        {
            public bool Update { get; private set; }
            public float Value { get; private set; }

            /// <summary>
            /// Update false with Value left at 0 marks a result that carries no new value.
            /// </summary>
            public NumberPicker1Plus1Result() {
                Update = false;
            }
            public NumberPicker1Plus1Result(int index1, int index2) {
                // Example: indexes 3 and 7 give 3 + 0.7 = 3.7, held as a float and so not exact.
                Value = (float)index1 + (float)index2 * 0.1f;
                Update = true;
            }
        }




        public NumberPicker1Plus1(string title, string value, string unit, string sendMessage, float min, float max) {
            InitializeComponent();
            ModelView = new NumberPicker1Plus1ViewModel(value, min ,max);

            ModelView.Popup = this;
            ModelView.PopTitle = title;
            ModelView.PopUnit = unit;
            ModelView.SendMessage = sendMessage;

            BindingContext = ModelView;
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }
    }
}

/*
 * Shows a popup for entering a six-digit whole number. NumberPicker6ViewModel holds the initial
 * value string, the integer limits, the title, unit, message text and this page.
 * NumberPicker6Result joins six digit indexes into an int.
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
    public partial class NumberPicker6 : PopupPage 
    {
        NumberPicker6ViewModel ModelView;

        public class NumberPicker6Result
        {
            public bool Update { get; private set; }
            public int Value { get; private set; }

            /// <summary>
            /// Update false with Value left at 0 marks a result that carries no new value.
            /// </summary>
            public NumberPicker6Result() {
                Update = false;
            }
            public NumberPicker6Result(int index1, int index2, int index3, int index4, int index5, int index6) {
                // index1 is the most significant digit: 0, 1, 2, 3, 4, 5 gives 12345, and all
                // nines give 999999, well inside int range.
                Value = index1 * 100000 + index2 * 10000 + index3 * 1000 + index4 * 100 + index5 * 10 + index6;
                Update = true;
            }
        }




        public NumberPicker6(string title, string value, string unit, string sendMessage, int min, int max) {
            InitializeComponent();
            ModelView = new NumberPicker6ViewModel(value, min ,max);

            ModelView.Popup = this;
            ModelView.PopTitle = title;
            ModelView.PopUnit = unit;
            ModelView.SendMessage = sendMessage;

            BindingContext = ModelView;
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }
    }
}

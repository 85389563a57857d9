/*
 * Shows a popup for entering a number with four whole digits and one tenths digit.
 * NumberPicker4Plus1ViewModel gets the initial value string, the float limits, the title, unit,
 * message text and this page. NumberPicker4Plus1Result builds the value from five digit indexes.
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
    public partial class NumberPicker4Plus1 : PopupPage 
    {
        NumberPicker4Plus1ViewModel ModelView;

        public class NumberPicker4Plus1Result
        {
            public bool Update { get; private set; }
            public float Value { get; private set; }

            public NumberPicker4Plus1Result() {
                Update = false;
            }
            public NumberPicker4Plus1Result(int index1, int index2, int index3, int index4, int index5) {
                // Each index is weighted by its place, so indexes 1, 2, 3, 4, 5 give 1000 + 200 +
                // 30 + 4 + 0.5 = 1234.5, held as a float.
                Value = (float)index1 * 1000 + (float)index2 * 100 + (float)index3 * 10 + (float)index4 + (float)index5 * 0.1f;
                Update = true;
            }
        }




        public NumberPicker4Plus1(string title, string value, string unit, string sendMessage, float min, float max) {
            InitializeComponent();
            ModelView = new NumberPicker4Plus1ViewModel(value, min ,max);

            ModelView.Popup = this;
            ModelView.PopTitle = title;
            ModelView.PopUnit = unit;
            ModelView.SendMessage = sendMessage;

            BindingContext = ModelView;
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }
    }
}

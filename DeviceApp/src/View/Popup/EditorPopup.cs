/*
 * Shows a modal popup for editing one text value. Callers chain Builder setters to fill a
 * TextParam and pass it to the EditorPopup constructor. The constructor copies each field into a
 * new EditorPopupViewModel, binds that view model to the page and gives it a reference back to the
 * popup. When shown, the popup focuses its editor.
 */
using DeviceApp.ViewModel;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditorPopup : PopupPage
    {
        /// <summary>
        /// The private constructor means outside code can only get an instance through Builder, and
        /// every setter except Message's is private.
        /// </summary>
        public class TextParam
        {
            private TextParam() { }

            public class Builder
            {
                /// <summary>
                /// All calls share this one instance, and Build returns it uncopied, so setters
                /// called after Build still change the returned object.
                /// </summary>
                private TextParam param;

                public Builder()
                {
                    param = new TextParam();
                }

                public Builder Value(string value)
                {
                    param.Value = value;
                    return this;
                }

                /// <summary>
                /// The flag stays false unless this is called, and nothing here sets it back to
                /// false.
                /// </summary>
                public Builder UnnecessaryInputFilter()
                {
                    param.UnnecessaryInputFilter = true;
                    return this;
                }

                public Builder MinLength(decimal minLength)
                {
                    param.MinLength = minLength;
                    return this;
                }

                public Builder MaxLength(decimal maxLength)
                {
                    param.MaxLength = maxLength;
                    return this;
                }

                public Builder Title(string title)
                {
                    param.Title = title;
                    return this;
                }

                public Builder Message(string message)
                {
                    param.Message = message;
                    return this;
                }

                public TextParam Build()
                {
                    return param;
                }
            }

            public bool UnnecessaryInputFilter { get; private set; }
            public string Value { get; private set; }
            /// <summary>
            /// Defaults to 1 if MinLength is never called, while MaxLength stays 0 when unset.
            /// </summary>
            public decimal MinLength { get; private set; } = 1;
            public decimal MaxLength { get; private set; }
            public string Title { get; private set; }
            public string Message { get; set; }
        }

        private EditorPopupViewModel _editorPopupViewModel;

        public EditorPopup(TextParam param)
        {
            InitializeComponent();
            _editorPopupViewModel = new EditorPopupViewModel(true);
            BindingContext = _editorPopupViewModel;

            _editorPopupViewModel.UnnecessaryInputFilter = param.UnnecessaryInputFilter;
            _editorPopupViewModel.MinLength = param.MinLength;
            _editorPopupViewModel.MaxLength = param.MaxLength;
            _editorPopupViewModel.EditText = param.Value;
            _editorPopupViewModel.TitleText = param.Title;
            _editorPopupViewModel.Message = param.Message;
            _editorPopupViewModel.Popup = this;

            // Alpha 0.4 dims the page behind the popup with 40% black.
            this.BackgroundColor = new Color(0, 0, 0, 0.4);

            editText.TextColor = Color.Black;
            editText.Keyboard = Keyboard.Plain;

            unitText.IsVisible = false;
            // A tap on the dimmed background leaves the popup open.
            this.CloseWhenBackgroundIsClicked = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs each time the popup appears, so the editor gets focus on every showing.
            editText.Focus();
        }
    }
}

using System.Globalization;

using Xamarin.Forms;

using DeviceApp.Model;
using DeviceApp.Resource;
using DeviceApp.View.Controls;
using DeviceApp.ViewModel;

namespace DeviceApp.View
{
    /// <summary>
    /// パターン設定選択画面
    /// </summary>
    public partial class C034 : ControlAppContentPage
    {

        public C034()
        {
            InitializeComponent();

            Title = AppResources.C034Title;
#if C034_OTHER_PRODUCT // another product's settings flag: AppInformationManager exists nowhere in this tree
            // Cleared on every page construction, before any selection is made.
            AppInformationManager.TempSettingsFlag = false;
#endif

            ToolbarItem cancelButton = new ToolbarItem
            {
                Priority = 1,
                Icon = "data_field_cancel.png"
            };

            ToolbarItem checkButton = new ToolbarItem
            {
                Priority = 2,
                Icon = "data_field_check.png"
            };

            this.ToolbarItems.Add(cancelButton);
            this.ToolbarItems.Add(checkButton);
            // Toolbar commands resolve against the binding context set later, so the bindings take
            // effect only once a view model exposing these command names is assigned.
            cancelButton.SetBinding(ToolbarItem.CommandProperty, new Binding("CancelCommand"));
            checkButton.SetBinding(ToolbarItem.CommandProperty, new Binding("CompletionCommand"));

            BindingContext = new C034ViewModel(Navigation);
        }

        private void InitializeComponent()
        {
            StackLayout rootLayout = new StackLayout
            {
                Spacing = 0
            };

            AddPatternRow(rootLayout, "Unit3", 0, null);
            AddBorder(rootLayout);
            AddPatternRow(rootLayout, "Unit4", 1, 2);
            AddBorder(rootLayout);
            AddPatternRow(rootLayout, "Unit5", 3, 4);
            AddBorder(rootLayout);
            AddPatternRow(rootLayout, "Unit6", 5, 6);
            AddBorder(rootLayout);
            AddPatternRow(rootLayout, "Unit7", 7, 8);
            AddBorder(rootLayout);
            AddPatternRow(rootLayout, "Unit8", 9, 10);
            AddBorder(rootLayout);
            AddPatternRow(rootLayout, "Unit9", 11, 12);
            AddBorder(rootLayout);
            AddPatternRow(rootLayout, "Unit10", 13, 14);
            AddBorder(rootLayout);
            AddPatternRow(rootLayout, "Unit11", 15, null);
            AddBorder(rootLayout);
            AddPatternRow(rootLayout, "Unit15", 16, null);

            Content = new ScrollView
            {
                Content = rootLayout
            };
        }

        /// <summary>
        /// Page-level resources take precedence; otherwise the key is read from the application
        /// dictionary, which throws if the key is absent there too.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        private void AddBorder(StackLayout parent)
        {
            BoxView border = new BoxView
            {
                Style = (Style)FindResource("Border1Style")
            };
            parent.Children.Add(border);
        }

        /// <summary>
        /// Builds one labelled row of fixed height 182 with up to two patterns side by side;
        /// rightIndex null leaves the second star column empty so a lone pattern stays in the left
        /// half.
        /// </summary>
        private void AddPatternRow(StackLayout parent, string unitPath, int leftIndex, int? rightIndex)
        {
            StackLayout row = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HeightRequest = 182,
                Spacing = 0
            };

            CustomLabel unitLabel = new CustomLabel
            {
                HeightRequest = 45,
                Margin = new Thickness(15, 0, 0, 0),
                TextColor = (Color)FindResource("text_001"),
                FontSize = 17,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            unitLabel.SetBinding(Label.TextProperty, new Binding(unitPath));
            unitLabel.SetValue(CustomLabel.FontStyleProperty, CustomLabel.FONT_STYLE.Medium);
            row.Children.Add(unitLabel);

            Grid patternGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 0, 20, 0)
            };
            patternGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            patternGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            StackLayout leftItem = CreatePatternItem(leftIndex);
            Grid.SetColumn(leftItem, 0);
            patternGrid.Children.Add(leftItem);

            if (rightIndex.HasValue)
            {
                StackLayout rightItem = CreatePatternItem(rightIndex.Value);
                Grid.SetColumn(rightItem, 1);
                patternGrid.Children.Add(rightItem);
            }

            row.Children.Add(patternGrid);
            parent.Children.Add(row);
        }

        private StackLayout CreatePatternItem(int index)
        {
            string indexText = index.ToString(CultureInfo.InvariantCulture);

            StackLayout item = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Center
            };

            // Tapping anywhere in the item sends the index as an invariant-culture string, so
            // PatternSelectCommand receives "0" to "16" rather than an int.
            TapGestureRecognizer tapGesture = new TapGestureRecognizer
            {
                CommandParameter = indexText
            };
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("PatternSelectCommand"));
            item.GestureRecognizers.Add(tapGesture);

            Image checkBoxImage = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 20,
                WidthRequest = 20
            };
            // The indexer path ties this check box to ItemDataList at the same position as the
            // pattern index, so the binding context list must hold at least 17 entries (indexes 0
            // to 16) or these bindings resolve to nothing.
            checkBoxImage.SetBinding(Image.SourceProperty, new Binding(string.Format(CultureInfo.InvariantCulture, "ItemDataList[{0}].CheckBoxImage", index)));
            item.Children.Add(checkBoxImage);

            TapEffectImageView patternImage = new TapEffectImageView
            {
                Source = ImageSource.FromFile(string.Format(CultureInfo.InvariantCulture, "p{0}_layout_.png", 2001 + index)),
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(4, -1, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 96
            };
            // The image carries the same index text as the tap gesture, so both the command and
            // OnClickListener report the same pattern.
            patternImage.SetValue(TapEffectImageView.IndexProperty, indexText);
            patternImage.SetBinding(TapEffectImageView.OnClickListenerProperty, new Binding("OnClickListener"));
            item.Children.Add(patternImage);

            // An empty 20-wide box balancing the 20-wide check box on the left, keeping the
            // preview image visually centred in its column.
            BoxView spacer = new BoxView
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 20,
                WidthRequest = 20
            };
            item.Children.Add(spacer);

            return item;
        }
    }
}

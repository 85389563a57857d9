/*
 * Builds the app theme dictionary of colors, styles and grid row definitions in code.
 */
using DeviceApp.View.Controls;
using DeviceApp.View.DataFieldLayouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.Resource
{
    [XamlFilePath("Resource/AppTheme.xaml")]
    public partial class AppTheme : ResourceDictionary
    {
        /// <summary>
        /// Order matters, because later styles read earlier keys through this[...] when they are
        /// created.
        /// </summary>
        private void InitializeComponent()
        {
            Add("SampleColor", Color.FromHex("#FF00FF"));
            Add("PioneerRed", Color.FromHex("#B91440"));
            Add("text_001", Color.FromHex("#000000"));
            Add("text_002", Color.FromHex("#505050"));
            Add("text_003", Color.FromHex("#B4B4B4"));
            Add("text_004", Color.FromHex("#FFFFFF"));
            Add("text_005", Color.FromHex("#505050"));
            Add("text_006", Color.FromHex("#B91440"));
            Add("text_007", Color.FromHex("#FFFFFF"));
            Add("text_008", Color.FromHex("#747000"));
            Add("text_009", Color.FromHex("#50545C"));
            Add("text_010", Color.FromHex("#885C1E"));
            Add("text_011", Color.FromHex("#646464"));
            Add("text_012", Color.FromHex("#FFFFFF"));
            Add("text_1001", Color.FromHex("#FFFFFF"));
            Add("c001", Color.FromHex("#000000"));
            Add("c002", Color.FromHex("#F4F4F4"));
            Add("c003", Color.FromHex("#F0F0F0"));
            Add("c004", Color.FromHex("#C8C8C8"));
            Add("c005", Color.FromHex("#8C8C8C"));
            Add("c006", Color.FromHex("#D93F58"));
            Add("c007", Color.FromHex("#942A3C"));
            Add("c008", Color.FromHex("#FFFFFF"));
            Add("c009", Color.FromHex("#C8C8C8"));
            Add("c010", Color.FromHex("#646464"));
            Add("c085", Color.FromHex("#FF0000"));
            Add("c003Color", Color.FromHex("#F0F0F0"));
            Add("c004Color", Color.FromHex("#C8C8C8"));
            Add("C007Color", Color.FromHex("#FF0000"));
            Add("Text001Color", Color.FromHex("#000000"));
            Add("Text002Color", Color.FromHex("#505050"));
            Add("Text003Color", Color.FromHex("#B4B4B4"));
            Add("Text006Color", Color.FromHex("#B91440"));
            Add("Text007Color", Color.FromHex("#FBE5D6"));
            Add("Text008Color", Color.FromHex("#F0F0F0"));
            Add("Text009Color", Color.FromHex("#8E8E93"));
            Add("SettingValueColor", Color.FromHex("#8E8E93"));

            Add("Label1Style", new Style(typeof(CustomLabel))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 20d },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text001Color"] },
                    new Setter { Property = CustomLabel.FontStyleProperty, Value = CustomLabel.FONT_STYLE.Bold },
                }
            });
            Add("Label2Style", new Style(typeof(CustomLabel))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 13d },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text002Color"] },
                    new Setter { Property = CustomLabel.FontStyleProperty, Value = CustomLabel.FONT_STYLE.Bold },
                }
            });
            Add("Label3Style", new Style(typeof(CustomLabel))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 13d },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text002Color"] },
                    new Setter { Property = CustomLabel.FontStyleProperty, Value = CustomLabel.FONT_STYLE.Regular },
                }
            });
            Add("Label4Style", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 17d },
                    new Setter { Property = Label.TextColorProperty, Value = this["SettingValueColor"] },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                }
            });

            Add("AppBackgroundColor", Color.FromHex("#FFFFFF"));

            Add("Border1Style", new Style(typeof(BoxView))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 1d },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["c004"] },
                }
            });
            Add("Border2Style", new Style(typeof(BoxView))
            {
                BasedOn = (Style)this["Border1Style"],
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 2d },
                }
            });
            Add("Border1StyleIndent2", new Style(typeof(BoxView))
            {
                BasedOn = (Style)this["Border1Style"],
                Setters =
                {
                    new Setter { Property = Xamarin.Forms.View.MarginProperty, Value = new Thickness(36, 0, 0, 0) },
                }
            });
            Add("Border1StyleIndent3", new Style(typeof(BoxView))
            {
                BasedOn = (Style)this["Border1Style"],
                Setters =
                {
                    new Setter { Property = Xamarin.Forms.View.MarginProperty, Value = new Thickness(56, 0, 0, 0) },
                }
            });

            Add("MenuHeader1StackLayoutStyle", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = StackLayout.SpacingProperty, Value = 0d },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d },
                }
            });
            Add("MenuHeader1LabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text002Color"] },
                    new Setter { Property = Xamarin.Forms.View.MarginProperty, Value = new Thickness(10, 0, 0, 0) },
                }
            });
            Add("MenuItem1StackLayoutStyle", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = StackLayout.SpacingProperty, Value = 0d },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d },
                }
            });
            Add("MenuIem1LabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text002Color"] },
                    new Setter { Property = Xamarin.Forms.View.MarginProperty, Value = new Thickness(10, 0, 0, 0) },
                }
            });
            Add("MenuItem2StackLayoutStyle", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = StackLayout.SpacingProperty, Value = 0d },
                }
            });

            Add("DataFieldLayoutGridBorderWidth", 1d);
            Add("DataFieldLayoutGridHorizontalLineStyle", new Style(typeof(ContentView))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = this["DataFieldLayoutGridBorderWidth"] },
                    new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.End },
                    new Setter { Property = Xamarin.Forms.View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                }
            });
            Add("DataFieldLayoutGridVerticalLineStyle", new Style(typeof(ContentView))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = this["DataFieldLayoutGridBorderWidth"] },
                    new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = Xamarin.Forms.View.HorizontalOptionsProperty, Value = LayoutOptions.End },
                }
            });

            Add("DataFieldLayoutFocusOuterBorderWidth", 1d);
            Add("DataFieldLayoutFocusOuterColor", Color.FromHex("#FF0000"));
            Add("DataFieldLayoutFocusInnerBorderMargin", new Thickness(5, 5, 5, 5));
            Add("DataFieldLayoutFocusInnerColor", Color.FromHex("#33FF0000"));
            Add("DataFieldLayoutFocusGridHorizontalLineStyle", new Style(typeof(ContentView))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["DataFieldLayoutFocusOuterColor"] },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = this["DataFieldLayoutFocusOuterBorderWidth"] },
                    new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.End },
                    new Setter { Property = Xamarin.Forms.View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                }
            });
            Add("DataFieldLayoutFocusGridVerticalLineStyle", new Style(typeof(ContentView))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["DataFieldLayoutFocusOuterColor"] },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = this["DataFieldLayoutGridBorderWidth"] },
                    new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = Xamarin.Forms.View.HorizontalOptionsProperty, Value = LayoutOptions.End },
                }
            });

            Add("DataFieldLayoutCellHeaderStyle", new Style(typeof(DataFieldLayoutCellLabel))
            {
                Setters =
                {
                    new Setter { Property = DataFieldLayoutCellLabel.TextColorProperty, Value = Color.FromHex("#FFFFFF") },
                }
            });
            Add("DataFieldLayoutNumericalPartValueStyle", new Style(typeof(DataFieldLayoutCellLabel))
            {
                Setters =
                {
                    new Setter { Property = DataFieldLayoutCellLabel.TextColorProperty, Value = Color.FromHex("#000000") },
                }
            });
            Add("DataFieldLayoutNumericalPartOptionLabelStyle", new Style(typeof(DataFieldLayoutCellLabel))
            {
                Setters =
                {
                    new Setter { Property = DataFieldLayoutCellLabel.TextColorProperty, Value = Color.FromHex("#000000") },
                }
            });
            Add("DataFieldLayoutNumericalPartSubLabelStyle", new Style(typeof(DataFieldLayoutCellLabel))
            {
                Setters =
                {
                    new Setter { Property = DataFieldLayoutCellLabel.TextColorProperty, Value = Color.FromHex("#EC0000") },
                }
            });
            Add("DataFieldLayoutNumericalPartSubLabelSimpleStyle", new Style(typeof(DataFieldLayoutCellLabel))
            {
                Setters =
                {
                    new Setter { Property = DataFieldLayoutCellLabel.TextColorProperty, Value = Color.FromHex("#000000") },
                }
            });
            Add("DataFieldLayoutNumericalPartUnitStyle", new Style(typeof(DataFieldLayoutCellLabel))
            {
                Setters =
                {
                    new Setter { Property = DataFieldLayoutCellLabel.TextColorProperty, Value = Color.FromHex("#000000") },
                }
            });

            Add("SettingMenuItemButtonStyle", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 106d },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 22d },
                    new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Horizontal },
                    new Setter { Property = Xamarin.Forms.View.HorizontalOptionsProperty, Value = LayoutOptions.End },
                    new Setter { Property = StackLayout.SpacingProperty, Value = 0d },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.AliceBlue },
                }
            });
            Add("SettingMenuItemViewTitleStyle", new Style(typeof(CustomLabel))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 17d },
                    new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Xamarin.Forms.View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text001Color"] },
                    new Setter { Property = CustomLabel.FontStyleProperty, Value = CustomLabel.FONT_STYLE.Medium },
                }
            });
            Add("SwitchMenuItemViewTitleStyle", new Style(typeof(CustomLabel))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 17d },
                    new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Xamarin.Forms.View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text001Color"] },
                    new Setter { Property = CustomLabel.FontStyleProperty, Value = CustomLabel.FONT_STYLE.Medium },
                }
            });
            Add("LinkMenuItemViewTitleStyle", new Style(typeof(CustomLabel))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 17d },
                    new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Xamarin.Forms.View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text002Color"] },
                    new Setter { Property = CustomLabel.FontStyleProperty, Value = CustomLabel.FONT_STYLE.Medium },
                }
            });
            Add("LinkMenuItemViewValueStyle", new Style(typeof(CustomLabel))
            {
                BasedOn = null,
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = this["Text009Color"] },
                }
            });

            Add("CA600SettingModelLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 20d },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text001Color"] },
                }
            });
            Add("CA600SettingTitleLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 13d },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text002Color"] },
                }
            });
            Add("CA600SettingHeaderLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 13d },
                    new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text002Color"] },
                }
            });
            Add("CA600SettingValueLabelOnStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text006Color"] },
                }
            });
            Add("CA600SettingValueLabelOffStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text003Color"] },
                }
            });
            Add("CA600SettingItemStackLayoutStyle", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = StackLayout.SpacingProperty, Value = 0d },
                }
            });
            Add("CA600SettingItemStackLayoutGrayOutStyle", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = StackLayout.SpacingProperty, Value = 0d },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.LightGray },
                }
            });

            Add("C002SettingTitleStackLayoutStyle", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Black },
                }
            });
            Add("C002SettingTitleLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = Xamarin.Forms.View.MarginProperty, Value = new Thickness(20, 0, 0, 0) },
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                }
            });
            Add("C002SettingValueLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.End },
                    new Setter { Property = Xamarin.Forms.View.MarginProperty, Value = new Thickness(0, 0, 10, 0) },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text002Color"] },
                }
            });

            Add("C005PageSetTitleLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = this["Text001Color"] },
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                }
            });
            Add("C005PageTitleLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = this["Text002Color"] },
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                }
            });
            Add("C005DescLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = this["Text002Color"] },
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                }
            });
            Add("C005ButtonStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Button)) },
                }
            });
            Add("C005InactiveStyle", new Style(typeof(ContentView))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#A0000000") },
                }
            });

            Add("C023AddSensorButtonStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Xamarin.Forms.View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = Xamarin.Forms.View.MarginProperty, Value = new Thickness(5, 5, 5, 5) },
                    new Setter { Property = Button.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Button)) },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["Text007Color"] },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                }
            });
            Add("C033FooterStackLayoutStyle", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Gray },
                }
            });
            Add("C040SettingValueLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text002Color"] },
                }
            });
            Add("C041SensorDetailEntryStyle", new Style(typeof(Entry))
            {
                Setters =
                {
                    new Setter { Property = Entry.HorizontalTextAlignmentProperty, Value = TextAlignment.End },
                    new Setter { Property = Xamarin.Forms.View.MarginProperty, Value = new Thickness(0, 0, 10, 0) },
                    new Setter { Property = Entry.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Entry)) },
                }
            });
            Add("CA600MessageLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.TextColorProperty, Value = this["Text001Color"] },
                }
            });

            Add("DeviceListRowDef4Line", new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
            });
            Add("DeviceListRowDef2Line", new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
            });
        }
    }
}

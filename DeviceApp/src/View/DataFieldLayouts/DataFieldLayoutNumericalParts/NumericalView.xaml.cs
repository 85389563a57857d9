/*
 * Builds numerical data-field cells for a layout. CreateView picks a cell subclass by cell size,
 * fills its texts from GetPartProps and then applies style resources chosen by GetStyleKeys, while
 * CreateUnknownView builds the same cells with placeholder texts. GetPartProps matches a part's
 * Ndatatype, datamode and displaymode attributes (read through GetAttribute) against an embedded
 * XML parameter table picked by the device's unit type, then adjusts label, unit and sample value
 * from the device's gender, clock, date and protocol settings. The parsed table and the unit type
 * it was loaded for are static and shared by every instance. CreateView, CreateUnknownView,
 * GetStyleKeys and GetPartProps all read the target cycle computer from
 * Application.Current.Properties, so it must be stored there before any view is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.DataField;
using DeviceApp.Properties;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.DataFieldLayouts.DataFieldLayoutNumericalParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NumericalView : DataFieldLayoutPartBase
    {
        // Bindable Setter
        public static readonly BindableProperty OptionLabelProperty =
            BindableProperty.Create(nameof(OptionLabel), typeof(string), typeof(NumericalView), default(string));

        /// <summary>
        /// Like the option-label property above, each bindable property here backs the matching CLR
        /// property further down and defaults to null until CreateView or CreateUnknownView sets
        /// it.
        /// </summary>
        public static readonly BindableProperty SubLabelProperty =
            BindableProperty.Create(nameof(SubLabel), typeof(string), typeof(NumericalView), default(string));

        public static readonly BindableProperty UnitProperty =
            BindableProperty.Create(nameof(Unit), typeof(string), typeof(NumericalView), default(string));

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(NumericalView), default(string));

        public static readonly BindableProperty ValueStyleProperty =
            BindableProperty.Create(nameof(ValueStyle), typeof(Style), typeof(NumericalView), default(Style));

        public static readonly BindableProperty OptionLabelStyleProperty = BindableProperty.Create(
            nameof(OptionLabelStyle), typeof(Style), typeof(NumericalView), default(Style));

        public static readonly BindableProperty SubLabelStyleProperty = BindableProperty.Create(
            nameof(SubLabelStyle), typeof(Style), typeof(NumericalView), default(Style));

        public static readonly BindableProperty UnitStyleProperty = BindableProperty.Create(
            nameof(UnitStyle), typeof(Style), typeof(NumericalView), default(Style));

        /// <summary>
        /// Parsed parameter table shared by all instances; null until the first GetPartProps call
        /// loads it, then replaced only when the unit type changes.
        /// </summary>
        private static XDocument DataFieldsParameters { get; set; } = null;
        /// <summary>
        /// Name of the UNIT_TYPE value the cached table was loaded for, compared by name in
        /// GetPartProps; null means nothing has been loaded yet.
        /// </summary>
        private static string UnitType { get; set; } = null;

        private struct Key
        {
            public string NdataType;
            public string DataMode;
            public string DisplayMode;
            public string Option;

            public Key(string ndataType, string dataMode = "*", string displayMode = "*", string option = "")
            {
                this.NdataType = ndataType;
                this.DataMode = dataMode;
                this.DisplayMode = displayMode;
                this.Option = option;
            }

            public override bool Equals(object obj)
            {
                if (obj == null || GetType() != obj.GetType())
                {
                    return false;
                }

                Key key = (Key) obj;
                return this.EqualNdataType(key.NdataType) && this.EqualDataMode(key.DataMode) &&
                       this.EqualDisplayMode(key.DisplayMode) && this.EqualOption(key.Option);
            }

            public override int GetHashCode()
            {
                return 0;
            }

            private bool EqualNdataType(string ndataType)
            {
                return this.NdataType == ndataType;
            }

            private bool EqualDataMode(string dataMode)
            {
                if (this.DataMode == "*" || dataMode == "*")
                {
                    return true;
                }

                return this.DataMode == dataMode;
            }

            private bool EqualDisplayMode(string displayMode)
            {
                if (this.DisplayMode == "*" || displayMode == "*")
                {
                    return true;
                }

                return this.DisplayMode == displayMode;
            }

            private bool EqualOption(string option)
            {
                if (this.Option == "*" || option == "*")
                {
                    return true;
                }

                return this.Option == option;
            }
        }

        /// <summary>
        /// Plain carrier for the five texts GetPartProps derives, copied one to one into the new
        /// cell by CreateView.
        /// </summary>
        private struct PartProps
        {
            public string HeaderText;
            public string Value;
            public string OptionLabel;
            public string SubLabel;
            public string Unit;
        }

        public NumericalView()
        {
            this.InitializeComponent();
        }

        public string OptionLabel
        {
            get => (string) this.GetValue(OptionLabelProperty);
            set => this.SetValue(OptionLabelProperty, value);
        }

        public string SubLabel
        {
            get => (string) this.GetValue(SubLabelProperty);
            set => this.SetValue(SubLabelProperty, value);
        }

        public string Unit
        {
            get => (string) this.GetValue(UnitProperty);
            set => this.SetValue(UnitProperty, value);
        }

        public string Value
        {
            get => (string) this.GetValue(ValueProperty);
            set => this.SetValue(ValueProperty, value);
        }

        public Style ValueStyle
        {
            get => (Style) this.GetValue(ValueStyleProperty);
            set => this.SetValue(ValueStyleProperty, value);
        }

        public Style OptionLabelStyle
        {
            get => (Style) this.GetValue(OptionLabelStyleProperty);
            set => this.SetValue(OptionLabelStyleProperty, value);
        }

        public Style SubLabelStyle
        {
            get => (Style) this.GetValue(SubLabelStyleProperty);
            set => this.SetValue(SubLabelStyleProperty, value);
        }

        public Style UnitStyle
        {
            get => (Style) this.GetValue(UnitStyleProperty);
            set => this.SetValue(UnitStyleProperty, value);
        }

        /// <summary>
        /// Requires a cell size from the switch below; C4R4 and C6R4 both get a C4R4Cell, but each
        /// size keeps its own style keys from GetStyleKeys, so a C6R4 cell is styled with the C6R4
        /// resources.
        /// </summary>
        public static DataFieldLayoutPartBase CreateView(Part part, DataFieldLayoutCellSize cellSize)
        {
            // Texts are resolved before the cell exists, so the cell is built with its texts
            // already set in the object initializer.
            PartProps partProps = GetPartProps(part, cellSize);

            NumericalView numericalView = null;
            switch (cellSize)
            {
                case DataFieldLayoutCellSize.C2R2:
                    numericalView = new C2R2Cell
                    {
                        CellSize = cellSize,
                        HeaderText = partProps.HeaderText,
                        OptionLabel = partProps.OptionLabel,
                        SubLabel = partProps.SubLabel,
                        Unit = partProps.Unit,
                        Value = partProps.Value
                    };
                    break;
                case DataFieldLayoutCellSize.C3R2:
                    numericalView = new C3R2Cell
                    {
                        CellSize = cellSize,
                        HeaderText = partProps.HeaderText,
                        OptionLabel = partProps.OptionLabel,
                        SubLabel = partProps.SubLabel,
                        Unit = partProps.Unit,
                        Value = partProps.Value
                    };
                    break;
                case DataFieldLayoutCellSize.C3R4:
                    numericalView = new C3R4Cell
                    {
                        CellSize = cellSize,
                        HeaderText = partProps.HeaderText,
                        OptionLabel = partProps.OptionLabel,
                        SubLabel = partProps.SubLabel,
                        Unit = partProps.Unit,
                        Value = partProps.Value
                    };
                    break;
                case DataFieldLayoutCellSize.C4R4:
                case DataFieldLayoutCellSize.C6R4:
                    numericalView = new C4R4Cell
                    {
                        CellSize = cellSize,
                        HeaderText = partProps.HeaderText,
                        OptionLabel = partProps.OptionLabel,
                        SubLabel = partProps.SubLabel,
                        Unit = partProps.Unit,
                        Value = partProps.Value
                    };
                    break;
                case DataFieldLayoutCellSize.C6R8:
                    numericalView = new C6R8Cell
                    {
                        CellSize = cellSize,
                        HeaderText = partProps.HeaderText,
                        OptionLabel = partProps.OptionLabel,
                        SubLabel = partProps.SubLabel,
                        Unit = partProps.Unit,
                        Value = partProps.Value
                    };
                    break;
            }

            // The as-cast gives null if the stored object is not a CycleComputer, so the property
            // must hold one before this runs.
            CycleComputer cycleComputer =
                Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;

            // The header is set from the device's label pattern, the same pattern GetStyleKeys
            // uses to pick the sub-label style.
            numericalView.SetHeader(cycleComputer.CreateSystemConfig2().Value.LabelPattern);

            ( string optionLabelStyleKey, string subLabelStyleKey, string unitLabelStyleKey,
                string valueStyleKey ) = GetStyleKeys(cellSize);

            // An empty key from GetStyleKeys (as for every label style of C2R2 and C3R2) leaves
            // the style null instead of indexing Resources with an empty key.
            numericalView.OptionLabelStyle = string.IsNullOrWhiteSpace(optionLabelStyleKey)
                ? null
                : (Style) numericalView.Resources[optionLabelStyleKey];
            numericalView.SubLabelStyle = string.IsNullOrWhiteSpace(subLabelStyleKey)
                ? null
                : (Style) numericalView.Resources[subLabelStyleKey];
            numericalView.UnitStyle = string.IsNullOrWhiteSpace(unitLabelStyleKey)
                ? null
                : (Style) numericalView.Resources[unitLabelStyleKey];
            // The value style is looked up without a blank check, so every handled size must
            // define its ValueStyle key in the cell's Resources.
            numericalView.ValueStyle = (Style) numericalView.Resources[valueStyleKey];
            numericalView.BackgroundColor = Color.White;

            return numericalView;
        }

        /// <summary>
        /// Builds the same cell types as CreateView but skips the parameter table entirely: all
        /// labels are empty, the value is the literal "NoData" and UnknownDataField marks the cell.
        /// </summary>
        public static DataFieldLayoutPartBase CreateUnknownView(DataFieldLayoutCellSize cellSize)
        {
            NumericalView numericalView = null;
            switch (cellSize)
            {
                case DataFieldLayoutCellSize.C2R2:
                    numericalView = new C2R2Cell
                    {
                        CellSize = cellSize,
                        HeaderText = "",
                        OptionLabel = "",
                        SubLabel = "",
                        Unit = "",
                        Value = "NoData",
                        UnknownDataField = true
                    };
                    break;
                case DataFieldLayoutCellSize.C3R2:
                    numericalView = new C3R2Cell
                    {
                        CellSize = cellSize,
                        HeaderText = "",
                        OptionLabel = "",
                        SubLabel = "",
                        Unit = "",
                        Value = "NoData",
                        UnknownDataField = true
                    };
                    break;
                case DataFieldLayoutCellSize.C3R4:
                    numericalView = new C3R4Cell
                    {
                        CellSize = cellSize,
                        HeaderText = "",
                        OptionLabel = "",
                        SubLabel = "",
                        Unit = "",
                        Value = "NoData",
                        UnknownDataField = true
                    };
                    break;
                case DataFieldLayoutCellSize.C4R4:
                case DataFieldLayoutCellSize.C6R4:
                    numericalView = new C4R4Cell
                    {
                        CellSize = cellSize,
                        HeaderText = "",
                        OptionLabel = "",
                        SubLabel = "",
                        Unit = "",
                        Value = "NoData",
                        UnknownDataField = true
                    };
                    break;
                case DataFieldLayoutCellSize.C6R8:
                    numericalView = new C6R8Cell
                    {
                        CellSize = cellSize,
                        HeaderText = "",
                        OptionLabel = "",
                        SubLabel = "",
                        Unit = "",
                        Value = "NoData",
                        UnknownDataField = true
                    };
                    break;
            }

            CycleComputer cycleComputer =
                Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;

            numericalView.SetHeader(cycleComputer.CreateSystemConfig2().Value.LabelPattern);

            ( string optionLabelStyleKey, string subLabelStyleKey, string unitLabelStyleKey,
                string valueStyleKey ) = GetStyleKeys(cellSize);

            // Same style selection as in CreateView; GetStyleKeys only returns empty strings,
            // never whitespace, so the empty check gives the same result here.
            numericalView.OptionLabelStyle = string.IsNullOrEmpty(optionLabelStyleKey)
                ? null
                : (Style) numericalView.Resources[optionLabelStyleKey];
            numericalView.SubLabelStyle = string.IsNullOrEmpty(subLabelStyleKey)
                ? null
                : (Style) numericalView.Resources[subLabelStyleKey];
            numericalView.UnitStyle = string.IsNullOrEmpty(unitLabelStyleKey)
                ? null
                : (Style) numericalView.Resources[unitLabelStyleKey];
            numericalView.ValueStyle = (Style) numericalView.Resources[valueStyleKey];
            numericalView.BackgroundColor = Color.White;

            return numericalView;
        }

        /// <summary>
        /// Returns option-label, sub-label, unit and value style keys, in that order, built from
        /// the size name, so each key must exist under that exact name. Example: C4R4 with PATTERN1
        /// gives ("C4R4OptionLabelStyle", "C4R4SubLabelSimpleStyle", "C4R4UnitStyle",
        /// "C4R4ValueStyle").
        /// </summary>
        private static (string, string, string, string) GetStyleKeys(DataFieldLayoutCellSize cellSize)
        {
            CycleComputer cycleComputer =
                Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;

            CacheDataProvider.LABEL_PATTERN labelPattern = cycleComputer.CreateSystemConfig2().Value.LabelPattern;

            switch (cellSize)
            {
                // The two smallest sizes style only the value; the three empty keys make
                // CreateView leave the other label styles null.
                case DataFieldLayoutCellSize.C2R2:
                    return ("",
                        "",
                        "",
                        $"{nameof(DataFieldLayoutCellSize.C2R2)}ValueStyle");
                case DataFieldLayoutCellSize.C3R2:
                    return ("",
                        "",
                        "",
                        $"{nameof(DataFieldLayoutCellSize.C3R2)}ValueStyle");
                case DataFieldLayoutCellSize.C3R4:
                    // Only the sub-label style changes with the label pattern; PATTERN1 selects the
                    // "Simple" variant, which shares the same bounds and font size.
                    return ($"{nameof(DataFieldLayoutCellSize.C3R4)}OptionLabelStyle",
                        labelPattern == CacheDataProvider.LABEL_PATTERN.PATTERN1
                            ? $"{nameof(DataFieldLayoutCellSize.C3R4)}SubLabelSimpleStyle"
                            : $"{nameof(DataFieldLayoutCellSize.C3R4)}SubLabelStyle",
                        $"{nameof(DataFieldLayoutCellSize.C3R4)}UnitStyle",
                        $"{nameof(DataFieldLayoutCellSize.C3R4)}ValueStyle");
                case DataFieldLayoutCellSize.C4R4:
                    return ($"{nameof(DataFieldLayoutCellSize.C4R4)}OptionLabelStyle",
                        labelPattern == CacheDataProvider.LABEL_PATTERN.PATTERN1
                            ? $"{nameof(DataFieldLayoutCellSize.C4R4)}SubLabelSimpleStyle"
                            : $"{nameof(DataFieldLayoutCellSize.C4R4)}SubLabelStyle",
                        $"{nameof(DataFieldLayoutCellSize.C4R4)}UnitStyle",
                        $"{nameof(DataFieldLayoutCellSize.C4R4)}ValueStyle");
                case DataFieldLayoutCellSize.C6R4:
                    return ($"{nameof(DataFieldLayoutCellSize.C6R4)}OptionLabelStyle",
                        labelPattern == CacheDataProvider.LABEL_PATTERN.PATTERN1
                            ? $"{nameof(DataFieldLayoutCellSize.C6R4)}SubLabelSimpleStyle"
                            : $"{nameof(DataFieldLayoutCellSize.C6R4)}SubLabelStyle",
                        $"{nameof(DataFieldLayoutCellSize.C6R4)}UnitStyle",
                        $"{nameof(DataFieldLayoutCellSize.C6R4)}ValueStyle");
                case DataFieldLayoutCellSize.C6R8:
                    return ($"{nameof(DataFieldLayoutCellSize.C6R8)}OptionLabelStyle",
                        labelPattern == CacheDataProvider.LABEL_PATTERN.PATTERN1
                            ? $"{nameof(DataFieldLayoutCellSize.C6R8)}SubLabelSimpleStyle"
                            : $"{nameof(DataFieldLayoutCellSize.C6R8)}SubLabelStyle",
                        $"{nameof(DataFieldLayoutCellSize.C6R8)}UnitStyle",
                        $"{nameof(DataFieldLayoutCellSize.C6R8)}ValueStyle");
                // Any unlisted size yields four empty keys, including an empty value key.
                default:
                    return ("",
                        "",
                        "",
                        "");
            }
        }

        /// <summary>
        /// Resolves the texts for one part: ensures the cached table matches the unit type, finds
        /// the Parameter row for the part's three attributes, then rewrites some of that row's
        /// elements from device settings before copying them out.
        /// </summary>
        private static PartProps GetPartProps(Part part, DataFieldLayoutCellSize cellSize)
        {
            CycleComputer cycleComputer =
                Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;

            // Only the unit type is needed from the first system config; it drives both the table
            // reload and the root element chosen below.
            CacheDataProvider.UNIT_TYPE unitType = cycleComputer.CreateSystemConfig1().Value.UnitType;

            // The third system config is read once and supplies both the date order and the
            // 12/24-hour setting used further down.
            var systemConfig3 = cycleComputer.CreateSystemConfig3();
            CacheDataProvider.DATE_TYPE dateType = systemConfig3.Value.DateType;
            CacheDataProvider.TWENTYFOUR_HOUR_CLOCK twentyFourHourClock = systemConfig3.Value.TwentyFourHourClock;

            // The parameter document is cached across all instances and reloaded only when the
            // device's unit type changes, so switching between NOT_SI and SI swaps the
            // table on the next call.
            if (UnitType == null || Enum.GetName(typeof(CacheDataProvider.UNIT_TYPE), unitType) != UnitType)
            {
                // The table is read from resources embedded in this assembly, so the file names
                // below must match the embedded resource names exactly.
                Assembly assembly = typeof(NumericalView).GetTypeInfo().Assembly;
                // NOT_SI uses the plain table and SI uses the SI table. The root
                // element read below must match the chosen file.
                string resourceFileName = unitType == CacheDataProvider.UNIT_TYPE.NOT_SI
                    ? "DeviceApp.Resource.DataFields.NumericalDataFieldsParameters.xml"
                    : "DeviceApp.Resource.DataFields.NumericalDataFieldsParametersForSI.xml";
                using (Stream stream = assembly.GetManifestResourceStream(resourceFileName))
                {
                    DataFieldsParameters = XDocument.Load(stream);
                }

                UnitType = Enum.GetName(typeof(CacheDataProvider.UNIT_TYPE), unitType);
            }

            // The row must match all three attributes exactly; GetAttribute does the
            // case-insensitive name lookup on the part and returns an empty string for a missing
            // attribute, which then only matches a row whose attribute is also empty. The first
            // matching row wins.
            XElement parameter = (unitType == CacheDataProvider.UNIT_TYPE.NOT_SI
                    ? DataFieldsParameters.Element("NumericalDataFieldsParameters")
                    : DataFieldsParameters.Element("NumericalDataFieldsParametersForSI"))
                .Elements("Parameter").Where(x => x.Attribute("NDataType").Value == GetAttribute(part, "Ndatatype") &&
                                                  x.Attribute("DataMode").Value == GetAttribute(part, "datamode") &&
                                                  x.Attribute("DisplayType").Value == GetAttribute(part, "displaymode"))
                .FirstOrDefault();

            // No matching row: the raw attribute values are shown in the header, sub-label and
            // unit slots with "ERROR" as the value, and OptionLabel stays null.
            if (parameter == null)
            {
                return new PartProps
                {
                    HeaderText = GetAttribute(part, "Ndatatype"),
                    SubLabel = GetAttribute(part, "datamode"),
                    Unit = GetAttribute(part, "displaymode"),
                    Value = "ERROR"
                };
            }

            // ライブセグメントの KOM/QOM の名称変更
            string ndataType = parameter.Attribute("NDataType").Value;
            // The row's own attribute values equal the part's, since the row was matched on them.
            string dataMode = parameter.Attribute("DataMode").Value;
            string displayType = parameter.Attribute("DisplayType").Value;

            // The edits below write into the cached document itself, so they stay there for later
            // lookups until the table is reloaded; each one is set or swapped again from the
            // current settings on every call.
            if (ndataType == "LIVE_SEGMENT")
            {
                if (dataMode == "2" || dataMode == "6")
                {
                    // Gender is read only for modes 2 and 6. Male turns "QOM" into "KOM" in the
                    // label and any other gender turns "KOM" into "QOM", so a later call with a
                    // changed gender swaps the text back.
                    CacheDataProvider.GENDER gender = cycleComputer.CreateRiderConfig().Value.Gender;
                    parameter.Element("Label").Value = parameter.Element("Label").Value.Replace(
                        gender == CacheDataProvider.GENDER.MALE ? "QOM" : "KOM",
                        gender == CacheDataProvider.GENDER.MALE ? "KOM" : "QOM");
                }
            }

            // 時刻
            if (ndataType == "CLOCK")
            {
                // The 12-hour clock shows the "AM" unit; the 24-hour clock clears it.
                parameter.Element("Unit").Value = twentyFourHourClock == CacheDataProvider.TWENTYFOUR_HOUR_CLOCK.TWELVE ? "AM" : "";
            }

            // 設定された日付形式に合わせて、日付文を表示
            if (ndataType == "DATE")
            {
                // Display types 0 and 1 show a full sample date; 0 joins with "/" and 1 with a
                // space and a month name.
                if (displayType == "0" || displayType == "1")
                {
                    string dataDel = displayType == "0" ? "/" : " ";
                    List<string> dataValue;
                    // The order follows the device's date type; YYYYMMDD and any unlisted type
                    // both put the year first.
                    switch (dateType)
                    {
                        case CacheDataProvider.DATE_TYPE.MMDDYYYY:
                            dataValue = new List<string> {
                        "1",
                        "15",
                        "2018" };
                            break;
                        case CacheDataProvider.DATE_TYPE.DDMMYYYY:
                            dataValue = new List<string> {
                        "15",
                        "1",
                        "2018" };
                            break;
                        case CacheDataProvider.DATE_TYPE.YYYYMMDD:
                        default:
                            dataValue = new List<string> {
                        "2018",
                        "1",
                        "15" };
                            break;
                    }
                    // Only an element that is exactly "1" becomes "Jan", so "15" and "2018" are
                    // untouched. Example: DDMMYYYY with type 1 gives "15", "1", "2018", then "15
                    // Jan 2018"; MMDDYYYY with type 0 gives "1/15/2018".
                    if (displayType.Equals("1"))
                    {
                        dataValue = dataValue.Select(x =>
                        {
                            if (x.Equals("1"))
                            {
                                x = "Jan";
                            }
                            return x;
                        }).ToList();
                    }
                    parameter.Element("Value").Value = String.Join(dataDel, dataValue);
                }
            }

            // 設定された表示モードの日付形式に合わせて、月日を表示
            if (ndataType == "DATE")
            {
                // Types 2 and 3 show month and day only, month first unless the device uses
                // DDMMYYYY.
                if (displayType == "2" || displayType == "3")
                {
                    string dataDel = displayType == "2" ? "/" : " ";
                    List<string> dataValue = displayType == "2"
                        ? new List<string> { "1", "15" }
                        : new List<string> { "Jan", "15" };
                    if (dateType == CacheDataProvider.DATE_TYPE.DDMMYYYY)
                    {
                        // Example: type 2 with DDMMYYYY turns "1/15" into "15/1"; type 3 with
                        // MMDDYYYY or YYYYMMDD stays "Jan 15".
                        dataValue.Reverse();
                    }
                    parameter.Element("Value").Value = String.Join(dataDel, dataValue);
                }
            }

            // コース情報
            if (ndataType == "COURSE")
            {
                if (dataMode == "4" ||
                    dataMode == "5")
                {
                    // True when the device's protocol version is not older than the course renewal
                    // version; the labels below then switch to the newer texts.
                    bool nextCtrlDistRenewal = !cycleComputer.HasOlderdProtocolVersionThan(ProtocolVersionProperties.DFRenewalCourseProtocolVersion);
                    switch (dataMode)
                    {
                        case "4":
                            // Mode 4 takes "DistN" on newer protocols and "DistT" otherwise; mode
                            // 5 below takes "NextTxt" or "NextTTxt" the same way.
                            parameter.Element("Label").Value = !nextCtrlDistRenewal ? "DistT" : "DistN";
                            break;
                        case "5":
                            parameter.Element("Label").Value = !nextCtrlDistRenewal ? "NextTTxt" : "NextTxt";
                            break;
                    }
                }
            }

            // 次回表記の時間形式を変更する
            if (ndataType == "COURSE" && dataMode == "8")
            {
                // Course mode 8 follows the same 12/24-hour unit rule as the CLOCK type above.
                parameter.Element("Unit").Value = twentyFourHourClock == CacheDataProvider.TWENTYFOUR_HOUR_CLOCK.TWELVE ? "AM" : "";
            }

            string optionLabel = "";
            // Only the CDA type gets an option label; every other matched row gets an empty one.
            if (ndataType == "CDA")
            {
                optionLabel = "V";
            }

            // Each of these elements is read unconditionally, so every Parameter row in both
            // tables needs Label, SubLabel, Unit and Value children.
            return new PartProps
            {
                HeaderText = parameter.Element("Label").Value,
                SubLabel = parameter.Element("SubLabel").Value,
                OptionLabel = optionLabel,
                Unit = parameter.Element("Unit").Value,
                Value = parameter.Element("Value").Value
            };
        }

        /// <summary>
        /// Finds the first attribute set whose name equals the given name ignoring case, so
        /// "Ndatatype" matches "NDataType".
        /// </summary>
        public static string GetAttribute(Part part, string name)
        {
            PartsAttributeSet partsAttributeSet = Array.Find(part.PartsAttributeSets,
                (PartsAttributeSet x) => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

            // Both a missing attribute set and a null value become an empty string, so callers
            // never receive null.
            return partsAttributeSet?.Value ?? "";
        }
    }
}

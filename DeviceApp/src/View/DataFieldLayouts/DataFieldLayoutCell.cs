/*
 * Hosts one data field of a layout grid: a bindable Part and CellSize pick a graphical or
 * numerical view, which is then scaled to fill the cell. ReCreateView runs each time Part changes,
 * or CellSize changes while a Part is set. It first asks CheckKnownItem whether the part's
 * attributes match a definition in one of two embedded XML resources. Unmatched parts get a
 * placeholder "unknown" view and are logged. The two XML documents are loaded once per type and
 * shared by every cell. Touch handlers show a translucent overlay and report releases to
 * TouchListener, but do nothing for unknown fields.
 */
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.DataField;
using DeviceApp.Common;
using DeviceApp.View.DataFieldLayouts.DataFieldLayoutGraphicalParts;
using DeviceApp.View.DataFieldLayouts.DataFieldLayoutNumericalParts;
using Xamarin.Forms;
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

using DeviceApp.Properties;

namespace DeviceApp.View.DataFieldLayouts
{
    /// <summary>
    /// Children are kept in a fixed order after each rebuild: the data field view, then the tap
    /// overlay, then, only for an unknown field when touch is enabled, the NoData overlay, so
    /// overlays draw above the view.
    /// </summary>
    public class DataFieldLayoutCell : AbsoluteLayout
    {
        /// <summary>
        /// Receives the view type, cell id and allowed view type on release; it may be left null,
        /// in which case releases only hide the tap overlay.
        /// </summary>
        public IDataFieldCellTouchListener TouchListener;

        private StackLayout TapEffect;
        private StackLayout NoData;
        /// <summary>
        /// Loaded lazily from an embedded resource on the first graphical check and then reused by
        /// every cell; it is never reloaded.
        /// </summary>
        private static XDocument GraphDataFieldsDefines { get; set; } = null;
        /// <summary>
        /// Same lazy, process-wide caching as the graphical definitions, filled on the first
        /// numerical check.
        /// </summary>
        private static XDocument NumericalDataFieldsDefines { get; set; } = null;

        /// <summary>
        /// Copied from the created view in ReCreateView; while true (and Part is set), the touch
        /// handlers return early and touches are ignored.
        /// </summary>
        private bool unknownDataField = false;

        /// <summary>
        /// The current data field view. LayoutChildren reads it to compute the scale, so it must be
        /// replaced together with the children.
        /// </summary>
        private DataFieldLayoutPartBase view;

        /// <summary>
        /// Any new Part value triggers a full rebuild. This includes the initial set, so Part is
        /// what actually creates the first view.
        /// </summary>
        public static readonly BindableProperty PartProperty = BindableProperty.Create(
            "Part",
            typeof(Part),
            typeof(DataFieldLayoutCell),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) => {
                ((DataFieldLayoutCell)bindable).ReCreateView();
            });

        public Part Part
        {
            get => (Part)GetValue(PartProperty);
            set => SetValue(PartProperty, value);
        }

        /// <summary>
        /// Unlike Part, a size change rebuilds only when a Part exists, because CreateView reads
        /// the part's view type and attributes.
        /// </summary>
        public static readonly BindableProperty CellSizeProperty = BindableProperty.Create(
            "CellSize",
            typeof(DataFieldLayoutCellSize),
            typeof(DataFieldLayoutCell),
            DataFieldLayoutCellSize.C2R2,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) => {
                var c = (DataFieldLayoutCell)bindable;
                if (c.Part != null)
                {
                    c.ReCreateView();
                }
            });

        public DataFieldLayoutCellSize CellSize
        {
            get => (DataFieldLayoutCellSize)GetValue(CellSizeProperty);
            set => SetValue(CellSizeProperty, value);
        }

        /// <summary>
        /// Read only inside ReCreateView to decide on the NoData overlay. It has no change
        /// callback, so toggling it later takes effect at the next rebuild.
        /// </summary>
        public static readonly BindableProperty TouchEnabledProperty = BindableProperty.Create(
            "TouchEnabled",
            typeof(bool),
            typeof(DataFieldLayoutCell),
            default(bool),
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Passed to the touch listener as a string when the cell is released.
        /// </summary>
        public static readonly BindableProperty CellIdProperty = BindableProperty.Create(
            "CellId",
            typeof(int),
            typeof(DataFieldLayoutCell),
            default(int),
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Forwarded unchanged to the touch listener on release; it is separate from the
        /// AllowViewType attribute read from the XML definitions.
        /// </summary>
        public static readonly BindableProperty AllowViewTypeProperty = BindableProperty.Create(
            "AllowViewType",
            typeof(string),
            typeof(DataFieldLayoutCell),
            String.Empty,
            defaultBindingMode: BindingMode.OneWay);

        public int CellId
        {
            get => (int)GetValue(CellIdProperty);
            set => SetValue(CellIdProperty, value);
        }

        public string AllowViewType
        {
            get => (string)GetValue(AllowViewTypeProperty);
            set => SetValue(AllowViewTypeProperty, value);
        }

        public bool TouchEnabled
        {
            get => (bool)GetValue(TouchEnabledProperty);
            set => SetValue(TouchEnabledProperty, value);
        }

        /// <summary>
        /// Clipping keeps a scaled view from drawing outside the cell. The int overload of
        /// Color.FromRgba takes 0–255 channels, so alpha 25 is about 10% opacity, while NoData uses
        /// the double overload at 30%. The tap overlay starts hidden.
        /// </summary>
        public DataFieldLayoutCell()
        {
            IsClippedToBounds = true;

            TapEffect = new StackLayout();
            TapEffect.BackgroundColor = Color.FromRgba(0, 0, 0, 25);
            TapEffect.IsVisible = false;
            NoData = new StackLayout();
            NoData.BackgroundColor = Color.FromRgba(0, 0, 0, 0.3);
        }

        /// <summary>
        /// Scales the view so its own width matches the cell's width. For example, a view 360 wide
        /// in a cell 180 wide gets Scale 0.5. Because ReCreateView sets the anchor to 0,0, the
        /// shrink is toward the top-left corner rather than the centre.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);

            if (view != null)
            {
                view.Scale = this.Width / view.Width;
            }
        }

        /// <summary>
        /// Shows the tap overlay when pressed, unless the cell holds an unknown field.
        /// </summary>
        public void OnTouched()
        {
            if (unknownDataField && Part != null)
            {
                return;
            }
            TapEffect.IsVisible = true;
        }

        /// <summary>
        /// Notifies the listener first and then hides the overlay. Part is dereferenced here, so a
        /// release is expected only after a Part has been set.
        /// </summary>
        public void OnReleased()
        {
            if (unknownDataField && Part != null)
            {
                return;
            }
            TouchListener?.OnTouch(Part.ViewType, CellId.ToString(), AllowViewType);
            TapEffect.IsVisible = false;
        }

        /// <summary>
        /// Hides the overlay without notifying the listener, so a cancelled touch never counts as a
        /// tap.
        /// </summary>
        public void OnCancelled()
        {
            if (unknownDataField && Part != null)
            {
                return;
            }
            TapEffect.IsVisible = false;
        }

        /// <summary>
        /// Clearing first drops the old view and both overlays; they are re-added in drawing order
        /// below.
        /// </summary>
        private void ReCreateView()
        {
            Children.Clear();

            view = CreateView(Part, CellSize);
            // A top-left anchor makes the Scale set in LayoutChildren keep the view aligned to the
            // cell's origin.
            view.AnchorX = 0;
            view.AnchorY = 0;

            unknownDataField = view.UnknownDataField;

            Children.Add(view);
            Children.Add(TapEffect);
            // NoData is added only for unknown fields in touch-enabled cells, to dim them.
            // TapEffect is always added, but stays hidden unless touched.
            if (unknownDataField && TouchEnabled)
            {
                Children.Add(NoData);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The overlays are sized to the cell's allocated size, not to the unscaled view, so
            // they cover exactly the visible cell.
            base.OnSizeAllocated(width, height);
            TapEffect.HeightRequest = height;
            TapEffect.WidthRequest = width;
            NoData.HeightRequest = height;
            NoData.WidthRequest = width;
        }

        /// <summary>
        /// Validation comes before construction. Anything that fails CheckKnownItem becomes the
        /// numerical placeholder view, whatever its declared view type.
        /// </summary>
        private static DataFieldLayoutPartBase CreateView(Model.DataField.Part part, DataFieldLayoutCellSize cellSize)
        {
            if (!CheckKnownItem(part, cellSize))
            {
                // Builds a log string from every attribute set. For example, sets GraphType=Course
                // and Scale=2 give "[GraphType:Course,Scale:2]".
                var format = "[" + string.Join(",", part.PartsAttributeSets.Select(s => s.Name + ":" + s.Value)) + "]";
                Logger.W("Unknown DF: " + part.ViewType + "/" + format);
                return NumericalView.CreateUnknownView(cellSize);
            }

            // CheckKnownItem returns false for any view type other than these two, so such parts
            // already took the unknown-view branch above.
            switch (part.ViewType)
            {
                case "Graphical":
                    return GraphicalView.CreateView(part, cellSize);
                case "Numerical":
                    return NumericalView.CreateView(part, cellSize);
            }

            return null;
        }

        /// <summary>
        /// For a graphical part, the first Define whose GraphType matches supplies an AllowViewType
        /// size rule, and the per-graph-type check follows. For a numerical part, three attributes
        /// must all match a single Define. Any other view type is unknown.
        /// </summary>
        private static bool CheckKnownItem(Model.DataField.Part part, DataFieldLayoutCellSize cellSize)
        {
            if (part.ViewType == "Graphical")
            {
                if (GraphDataFieldsDefines == null)
                {
				    // The resource name must match the embedded file's namespace-qualified name.
				    // The stream is disposed once the document is parsed, since the XDocument
				    // keeps its own copy of the content.
				    using (var stream = typeof(DataFieldLayoutCell).GetTypeInfo().Assembly.GetManifestResourceStream("DeviceApp.Resource.DataFields.GraphDataFieldsDefines.xml"))
				    {
                        GraphDataFieldsDefines = XDocument.Load(stream);
                    }
                }

                // Only the first Define for this GraphType is used here, so its AllowViewType
                // governs the size rule even when later Defines share the GraphType with different
                // sub-attributes.
                var element = GraphDataFieldsDefines.Element("GraphDataFieldsDefines")
                                                    .Elements("Define")
                                                    .Where(x => x.Attribute("GraphType").Value == NumericalView.GetAttribute(part, "GraphType"))
                                                    .FirstOrDefault();
                if (element == null)
                {
                    return false;
                }

                // "G" allows any cell size, "C" allows only C6R8, and "SC" allows C6R8 or C6R4.
                // Any other value allows every size.
                switch (element.Attribute("AllowViewType").Value)
                {
                    case "G":
                        break;
                    case "C":
                        if (cellSize != DataFieldLayoutCellSize.C6R8)
                        {
                            return false;
                        }
                        break;
                    case "SC":
                        if ((cellSize != DataFieldLayoutCellSize.C6R8) && (cellSize != DataFieldLayoutCellSize.C6R4))
                        {
                            return false;
                        }
                        break;
                    default:
                        break;
                }

                // The size rule passed, so the result now depends only on the part's
                // graph-type-specific attributes.
                return CheckKnownItemInGraphical(part);

            }

            if (part.ViewType == "Numerical")
            {
                if (NumericalDataFieldsDefines == null)
                {
				    using (var stream = typeof(DataFieldLayoutCell).GetTypeInfo().Assembly.GetManifestResourceStream("DeviceApp.Resource.DataFields.NumericalDataFieldsDefines.xml"))
				    {
                        NumericalDataFieldsDefines = XDocument.Load(stream);
                    }
                }

                // The part's attribute keys are NDataType, DataMode and lowercase displaymode; the
                // last is compared against the XML attribute DisplayMode below.
                var nDataType = NumericalView.GetAttribute(part, "NDataType");
                var dataMode = NumericalView.GetAttribute(part, "DataMode");
                var displaymode = NumericalView.GetAttribute(part, "displaymode");
                // A missing or empty value in any of the three makes the part unknown, with no
                // lookup.
                if (string.IsNullOrEmpty(nDataType) || string.IsNullOrEmpty(dataMode) || string.IsNullOrEmpty(displaymode))
                {
                    return false;
                }

                // All three values must match the same Define; matching them across different
                // Defines is not enough.
                var element = NumericalDataFieldsDefines.Element("NumericalDataFieldsDefines")
                                                    .Elements("Define")
                                                    .Where(x => (x.Attribute("NDataType").Value == nDataType)
                                                    && (x.Attribute("DataMode").Value == dataMode)
                                                    && (x.Attribute("DisplayMode").Value == displaymode))
                                                    .FirstOrDefault();
                if (element == null)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each known graph type has its own set of required attributes. Every required value must
        /// be non-empty, and one Define must match the GraphType plus all of those values. The
        /// null-conditional reads let Defines without an attribute simply fail to match. Graph
        /// types not listed must carry exactly one attribute set.
        /// </summary>
        private static bool CheckKnownItemInGraphical(Model.DataField.Part part)
        {
            var graphType = NumericalView.GetAttribute(part, "GraphType");
            if (graphType == "PedalingChart")
            {
                var side = NumericalView.GetAttribute(part, "side");
                var type = NumericalView.GetAttribute(part, "type");
                if (string.IsNullOrEmpty(side) || string.IsNullOrEmpty(type))
                {
                    return false;
                }

                // For example, side "L" with type "X" is known only if a single Define has
                // GraphType PedalingChart, side "L" and type "X".
                var element = GraphDataFieldsDefines.Element("GraphDataFieldsDefines")
                                                    .Elements("Define")
                                                    .Where(x => x.Attribute("GraphType")?.Value == graphType)
                                                    .Where(x => x.Attribute("side")?.Value == side)
                                                    .Where(x => x.Attribute("type")?.Value == type)
                                                    .FirstOrDefault();
                if (element == null)
                {
                    return false;
                }
            }
            else if (graphType == "GearChart")
            {
                var gearPosition = NumericalView.GetAttribute(part, "GearPosition");
                if (string.IsNullOrEmpty(gearPosition))
                {
                    return false;
                }

                var element = GraphDataFieldsDefines.Element("GraphDataFieldsDefines")
                                                    .Elements("Define")
                                                    .Where(x => x.Attribute("GraphType")?.Value == graphType)
                                                    .Where(x => x.Attribute("GearPosition")?.Value == gearPosition)
                                                    .FirstOrDefault();
                if (element == null)
                {
                    return false;
                }
            }
            else if (graphType == "Training")
            {
                var time = NumericalView.GetAttribute(part, "Time");
                if (string.IsNullOrEmpty(time))
                {
                    return false;
                }

                var element = GraphDataFieldsDefines.Element("GraphDataFieldsDefines")
                                                    .Elements("Define")
                                                    .Where(x => x.Attribute("GraphType")?.Value == graphType)
                                                    .Where(x => x.Attribute("Time")?.Value == time)
                                                    .FirstOrDefault();
                if (element == null)
                {
                    return false;
                }
            }
            else if (graphType == "Profile")
            {
                var distance = NumericalView.GetAttribute(part, "Distance");
                if (string.IsNullOrEmpty(distance))
                {
                    return false;
                }

                var element = GraphDataFieldsDefines.Element("GraphDataFieldsDefines")
                                                    .Elements("Define")
                                                    .Where(x => x.Attribute("GraphType")?.Value == graphType)
                                                    .Where(x => x.Attribute("Distance")?.Value == distance)
                                                    .FirstOrDefault();
                if (element == null)
                {
                    return false;
                }
            }
            else if (graphType == "Partner")
            {
                var partner = NumericalView.GetAttribute(part, "Partner");
                if (string.IsNullOrEmpty(partner))
                {
                    return false;
                }

                var element = GraphDataFieldsDefines.Element("GraphDataFieldsDefines")
                                                    .Elements("Define")
                                                    .Where(x => x.Attribute("GraphType")?.Value == graphType)
                                                    .Where(x => x.Attribute("Partner")?.Value == partner)
                                                    .FirstOrDefault();
                if (element == null)
                {
                    return false;
                }
            }
            else if (graphType == "CueSheet")
            {
                // The configured target cycle computer is read from application properties, so its
                // protocol version decides how a cue sheet is validated.
                var cc = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
                // On a computer older than the cue sheet renewal protocol, a cue sheet is known
                // only with exactly one attribute set. The DisplayType lookup below applies only
                // to newer computers.
                if (cc.HasOlderdProtocolVersionThan(ProtocolVersionProperties.DFRenewalCueSheetProtocolVersion))
                {
                    return part.PartsAttributeSets.Length == 1;
                }
                var displayType = NumericalView.GetAttribute(part, "DisplayType");
                if (string.IsNullOrEmpty(displayType))
                {
                    return false;
                }

                var element = GraphDataFieldsDefines.Element("GraphDataFieldsDefines")
                                                    .Elements("Define")
                                                    .Where(x => x.Attribute("GraphType")?.Value == graphType)
                                                    .Where(x => x.Attribute("DisplayType")?.Value == displayType)
                                                    .FirstOrDefault();
                if (element == null)
                {
                    return false;
                }
            }
            else if (graphType == "Segment")
            {
                var target = NumericalView.GetAttribute(part, "Target");
                if (string.IsNullOrEmpty(target))
                {
                    return false;
                }

                var element = GraphDataFieldsDefines.Element("GraphDataFieldsDefines")
                                                    .Elements("Define")
                                                    .Where(x => x.Attribute("GraphType")?.Value == graphType)
                                                    .Where(x => x.Attribute("Target")?.Value == target)
                                                    .FirstOrDefault();
                if (element == null)
                {
                    return false;
                }
            }
            else if (graphType == "Course")
            {
                var courseEnabled = NumericalView.GetAttribute(part, "CourseEnabled");
                var scale = NumericalView.GetAttribute(part, "Scale");
                var showHistory = NumericalView.GetAttribute(part, "ShowHistory");
                if (string.IsNullOrEmpty(courseEnabled) || string.IsNullOrEmpty(scale) || string.IsNullOrEmpty(showHistory))
                {
                    return false;
                }

                // Course is the only graph type with three required attributes, and all three must
                // match within one Define.
                var element = GraphDataFieldsDefines.Element("GraphDataFieldsDefines")
                                                    .Elements("Define")
                                                    .Where(x => x.Attribute("GraphType")?.Value == graphType)
                                                    .Where(x => x.Attribute("CourseEnabled")?.Value == courseEnabled)
                                                    .Where(x => x.Attribute("Scale")?.Value == scale)
                                                    .Where(x => x.Attribute("ShowHistory")?.Value == showHistory)
                                                    .FirstOrDefault();
                if (element == null)
                {
                    return false;
                }
            }
            else if (graphType == "LapList")
            {
                var displayType = NumericalView.GetAttribute(part, "DisplayType");
                var hideRestLap = NumericalView.GetAttribute(part, "HideRestLap");
                if (string.IsNullOrEmpty(displayType) || string.IsNullOrEmpty(hideRestLap))
                {
                    return false;
                }

                // Both DisplayType and HideRestLap must match the same Define.
                var element = GraphDataFieldsDefines.Element("GraphDataFieldsDefines")
                                                    .Elements("Define")
                                                    .Where(x => x.Attribute("GraphType")?.Value == graphType)
                                                    .Where(x => x.Attribute("DisplayType")?.Value == displayType)
                                                    .Where(x => x.Attribute("HideRestLap")?.Value == hideRestLap)
                                                    .FirstOrDefault();
                if (element == null)
                {
                    return false;
                }
            }
            else
            {
                // For graph types without their own branch, any extra attribute set makes the part
                // unknown.
                if (part.PartsAttributeSets.Length != 1)
                {
                    return false;
                }
            }
            // Reached only when the branch for the part's graph type found no missing value and no
            // failed lookup.
            return true;
        }
    }
}

/*
 * Turns a layout part that describes a graph into a sized cell view showing a header and an image.
 * CreateView asks GetGrapicalImage for the header text and image file name. GetGrapicalImage reads
 * the part's attributes through GetAttribute and builds the file name with CreateImageSource.
 * CreateView then picks the cell class for the size and applies the label pattern through
 * SetHeader. CreateView and CreateImageSource both read the cycle computer from the application
 * properties on every call, so a unit or label pattern change shows up in views created after it.
 */
using System;
using System.Collections.Generic;

using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.DataField;

using Xamarin.Forms;

namespace DeviceApp.View.DataFieldLayouts.DataFieldLayoutGraphicalParts
{
    public class GraphicalView : DataFieldLayoutPartBase
    {
        /// <summary>
        /// Resolved once, when the type is first used, and shared by all views. CreateImageSource
        /// uses it to check whether a _simple image exists.
        /// </summary>
        private static INativeNavigateService service = DependencyService.Get<INativeNavigateService>();

        /// <summary>
        /// CreateView sets this to the file name from CreateImageSource. An empty string means no
        /// image exists for that part or size.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create("ImageSource", typeof(string), typeof(GraphicalView));

        public string ImageSource
        {
            get { return (string)this.GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Maps GraphType to header text for types whose header depends on nothing else. Course
        /// maps to an empty header. PedalingChart, GearChart and Partner have no entry, so they
        /// only get a header inside their switch cases. When those cases fall through, the last
        /// lookup fails and the header becomes Error(type).
        /// </summary>
        private static Dictionary<string, string> graphicalLabels = new Dictionary<string, string>
        {
            {"Training",    "Training"},
            {"TSS",         "TSS"},
            {"MMP",         "MMP"},
            {"Intensity",   "Intensity"},
            {"Level",       "Level"},
            {"Balance",     "Bal L:R"},
            {"Efficiency",  "Efficiency"},
            {"Course",      string.Empty},
            {"Profile",     "Profile"},
            {"CueSheet",    "CueSheet"},
            {"Segment",     "Segment"},
            {"SegmentProfile",  "Segment"},
            {"LapList",         "Lap List"},
            {"CdA",         "CdA"}, 
        };

        public GraphicalView()
        {
        }

        public static DataFieldLayoutPartBase CreateView(
            Part part,
            DataFieldLayoutCellSize cellSize)
        {
            // The header and image are worked out before the size is checked. For sizes that reach
            // the default case, these lookups still run and their result is thrown away.
            var labels = GetGrapicalImage(part, cellSize);
            string headerText = labels.Item1;
            string imageSource = labels.Item2;

            GraphicalView view = null;
            switch (cellSize)
            {
                case DataFieldLayoutCellSize.C3R4:
                    view = new C3R4Cell { CellSize = cellSize, HeaderText = headerText, ImageSource = imageSource };
                    break;
                case DataFieldLayoutCellSize.C4R4:
                    view = new C4R4Cell { CellSize = cellSize, HeaderText = headerText, ImageSource = imageSource };
                    break;
                case DataFieldLayoutCellSize.C6R4:
                // C6R4 reuses the C6R8 layout. The image name still uses c6r4, because it was
                // built from cellSize above.
                case DataFieldLayoutCellSize.C6R8:
                    view = new C6R8Cell { CellSize = cellSize, HeaderText = headerText, ImageSource = imageSource };
                    break;
                default:
                    // Any other size, such as C2R2 or C3R2, gets the unknown numerical view
                    // instead of a graphical one.
                    return DataFieldLayoutNumericalParts.NumericalView.CreateUnknownView(cellSize);
            }

            // A CycleComputer must be stored under this key; the as cast gives null for a missing
            // or other-typed entry, and the call then throws. SetHeader copies HeaderText into the
            // visible header, so it has to run after the initializer above.
            var config2 = (Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer).CreateSystemConfig2();

            view.SetHeader(config2.Value.LabelPattern);

            return view;
        }

        /// <summary>
        /// Returns (header text, image file name). Each case either returns or breaks to the
        /// generic path at the end, which takes the header from graphicalLabels. A missing
        /// GraphType gives ("Error", "").
        /// </summary>
        private static (string, string) GetGrapicalImage(
            Part part,
            DataFieldLayoutCellSize cellSize)
        {
            string GraphType = GetAttribute(part, "GraphType");
            if (string.IsNullOrEmpty(GraphType))
            {
                return ("Error", string.Empty);
            }

            switch (GraphType)
            {
                // Courseタイプ
                case "Course":
                    // Prefixes stack in a fixed order. CourseEnabled "0" gives nc_, and
                    // ShowHistory "0" adds nh_, so both together give nc_nh_. A missing attribute
                    // reads as empty and adds nothing.
                    string cp = "0".Equals(GetAttribute(part, "CourseEnabled"))
                                    ? "nc_" : "";
                    if ("0".Equals(GetAttribute(part, "ShowHistory")))
                    {
                        cp += "nh_";
                    }

                    string csImageType = CreateImageSource(cellSize, GraphType, cp, true);

                    string csHeaderType = string.Empty;
                    if (graphicalLabels.TryGetValue(GraphType, out csHeaderType))
                    {
                        return (csHeaderType, csImageType);
                    }
                    break;

                // Segmentタイプ
                case "Segment":
                    string sp = "PR".Equals(GetAttribute(part, "Target"))
                                    ? "pr_" : "";

                    string sImageType = CreateImageSource(cellSize, GraphType, sp, true);

                    string sHeaderType = string.Empty;
                    if (graphicalLabels.TryGetValue(GraphType, out sHeaderType))
                    {
                        return (sHeaderType, sImageType);
                    }
                    break;

                // PedalingChartタイプ
                case "PedalingChart":
                    string pp = string.Empty;

                    string pt = GetAttribute(part, "type");
                    // Any type that doesn't start with VECTOR_, even an empty one, is treated as
                    // torque.
                    pp = pt.StartsWith("VECTOR_")
                            ? "vector_" : "torque_";

                    // EFFICIENCY types add no suffix. For example, VECTOR_POWER_3SEC gives
                    // vector_p3s_, and so graphical_pedalingchart_vector_p3s_c6r8.png for C6R8
                    // outside PATTERN1. A type that matches none of the endings keeps only vector_
                    // or torque_.
                    if (!pt.EndsWith("EFFICIENCY"))
                    {
                        if (pt.EndsWith("EFFI_3SEC"))
                        {
                            pp += "e3s_";
                        }
                        else if (pt.EndsWith("EFFI_5SEC"))
                        {
                            pp += "e5s_";
                        }
                        else if (pt.EndsWith("EFFI_10SEC"))
                        {
                            pp += "e10s_";
                        }
                        else if (pt.EndsWith("POWER"))
                        {
                            pp += "p_";
                        }
                        else if (pt.EndsWith("POWER_3SEC"))
                        {
                            pp += "p3s_";
                        }
                        else if (pt.EndsWith("POWER_5SEC"))
                        {
                            pp += "p5s_";
                        }
                        else if (pt.EndsWith("POWER_10SEC"))
                        {
                            pp += "p10s_";
                        }
                    }

                    string pcImageType = CreateImageSource(cellSize, GraphType, pp, false);

                    string side = GetAttribute(part, "side");
                    // The header is only a side marker. GetAttribute returns empty rather than
                    // null for a missing side, so that value, or any unlisted one, breaks to the
                    // generic path. There PedalingChart has no label and gets an Error header with
                    // no image.
                    switch (side)
                    {
                        case null:
                            break;
                        case "LEFT":
                            return ("L", pcImageType);
                        case "RIGHT":
                            return ("R", pcImageType);
                        case "LEFT_RIGHT":
                            return ("LR", pcImageType);
                    }
                    break;

                // GearChartタイプ
                case "GearChart":
                    string gp1 = GetAttribute(part, "GearPosition");
                    // The image prefix follows the position: FRONT gives front_, REAR gives rear_,
                    // and FRONT_AND_REAR gives none. Any other value ends with an Error header.
                    switch (gp1)
                    {
                        case null:
                            break;
                        case "FRONT":
                            return ("Front", CreateImageSource(cellSize, GraphType, "front_", false));
                        case "REAR":
                            return ("Rear", CreateImageSource(cellSize, GraphType, "rear_", false));
                        case "FRONT_AND_REAR":
                            return ("Front/Rear", CreateImageSource(cellSize, GraphType, "", false));
                    }
                    break;

                // Profileタイプ
                case "Profile":
                    string prImageType = CreateImageSource(cellSize, GraphType, "", true);

                    string prHeaderType = string.Empty;
                    if (graphicalLabels.TryGetValue(GraphType, out prHeaderType))
                    {
                        return (prHeaderType, prImageType);
                    }
                    break;

                // Partnerタイプ
                case "Partner":
                    string pt1 = GetAttribute(part, "Partner");

                    // All three partners share one image; only the header tells them apart.
                    string parImageType = CreateImageSource(cellSize, GraphType, "", false);

                    switch (pt1)
                    {
                        case null:
                            break;
                        case "PARTNER_1":
                            return ("Partner1", parImageType);
                        case "PARTNER_2":
                            return ("Partner2", parImageType);
                        case "PARTNER_3":
                            return ("Partner3", parImageType);
                    }
                    break;

                // CueSheetタイプ
                case "CueSheet":
                    string cusImageType = CreateImageSource(cellSize, GraphType, "", true);

                    string cusHeaderType = string.Empty;
                    if (graphicalLabels.TryGetValue(GraphType, out cusHeaderType))
                    {
                        return (cusHeaderType, cusImageType);
                    }
                    break;

                // SegmentProfileタイプ
                case "SegmentProfile":
                    // Uses the segment image family with a profile_ prefix, for example
                    // graphical_segment_profile_c6r8.png in imperial units. The header comes from
                    // the SegmentProfile entry.
                    string spImageType = CreateImageSource(cellSize, "segment", "profile_", true);

                    string spHeaderType = string.Empty;
                    if (graphicalLabels.TryGetValue(GraphType, out spHeaderType))
                    {
                        return (spHeaderType, spImageType);
                    }
                    break;

                // LapListタイプ
                case "LapList":
                    // DisplayType SPEED gives speed_, the only lap list variant with an SI form. A
                    // missing DisplayType gives a bare _ prefix.
                    string llPp = GetAttribute(part, "DisplayType").ToLower() + "_";

                    string llImageType = CreateImageSource(cellSize, "laplist", llPp, llPp == "speed_");

                    string llHeaderType = string.Empty;
                    if (graphicalLabels.TryGetValue(GraphType, out llHeaderType))
                    {
                        return (llHeaderType, llImageType);
                    }
                    break;
            }

            // Generic path for types with no case, such as Training or TSS, and for the cases that
            // broke out above.
            string imageType = CreateImageSource(cellSize, GraphType, "", false);

            string headerType = string.Empty;
            if (graphicalLabels.TryGetValue(GraphType, out headerType))
            {
                return (headerType, imageType);
            }

            // An unknown type shows its name in the header and gets no image.
            return ("Error(" + GraphType + ")", string.Empty);
        }

        /// <summary>
        /// Builds graphical_{type}_{optional}{si_}{size}{_simple}.png. For example, a metric C6R8
        /// Course with CourseEnabled "0" in PATTERN1 mode gives
        /// graphical_course_nc_si_c6r8_simple.png. C2R2 and C3R2 get no image.
        /// </summary>
        private static string CreateImageSource(
            DataFieldLayoutCellSize cellSize,
            string grapthType,
            string optional = "",
            bool hasSI = false)
        {
            // Lowercased, so Course becomes course in the file name. The optional prefix is used
            // as given.
            grapthType = grapthType.ToLower();
            string siString = "";

            var cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;

            // si_ is added only when the caller passes hasSI and the unit type is SI.
            if (hasSI)
            {
                var config1 = cycleComputer.CreateSystemConfig1();
                siString = (config1.Value.UnitType == CacheDataProvider.UNIT_TYPE.SI) ? "si_" : "";
            }

            var config2 = cycleComputer.CreateSystemConfig2();
            string simpleString = (config2.Value.LabelPattern == CacheDataProvider.LABEL_PATTERN.PATTERN1) ? "_simple" : "";

            string size = string.Empty;
            switch (cellSize)
            {
                case DataFieldLayoutCellSize.C2R2:
                case DataFieldLayoutCellSize.C3R2:
                    // These sizes have no graphical artwork, so the name is empty whatever the
                    // type.
                    return string.Empty;
                case DataFieldLayoutCellSize.C3R4:
                    size = "c3r4";
                    break;
                case DataFieldLayoutCellSize.C4R4:
                    size = "c4r4";
                    break;
                case DataFieldLayoutCellSize.C6R4:
                    size = "c6r4";
                    break;
                case DataFieldLayoutCellSize.C6R8:
                    size = "c6r8";
                    break;
            }

            string imageSource = $"graphical_{grapthType}_{optional}{siString}{size}{simpleString}.png";

            // When the simplified image is missing, the name falls back to the one without
            // _simple, so PATTERN1 still shows the normal artwork. Replace removes every _simple
            // in the name.
            if (simpleString != "" && !service.ExistsResource(imageSource))
            {
                imageSource = imageSource.Replace(simpleString, string.Empty);
            }

            return imageSource;
        }

        private static string GetAttribute(Part part, string name)
        {
            // Takes the first attribute with this name; later duplicates are ignored.
            var attribute = Array.Find(part.PartsAttributeSets, x => x.Name == name);
            if ((attribute != null) && (attribute.Value != null))
            {
                return attribute.Value;
            }

            // A missing attribute and a null value both become an empty string, so callers can
            // call StartsWith or ToLower on the result directly.
            return "";
        }
    }
}

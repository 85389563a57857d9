/*
 * Extension methods that turn the data-field enums into strings and mode sets. ToNdataType and
 * ToGraphType build the strings used to compare items. Several field members collapse to one
 * string, so those fields compare as the same item. The two ToText overloads return display labels
 * from AppResources, or an empty string for members not listed. ToDataModeSet returns the integer
 * modes that belong to a field. The methods share no state, so they can be called in any order.
 */
using System.Collections.Generic;
using DeviceApp.Resource;

namespace DeviceApp.Model.DataField
{
    public static class DataFieldDefineExtends
    {
        /// <summary>
        /// アイテム毎の同一文字列チェック用の文字列に変換する
        /// </summary>
        public static string ToNdataType(this DATA_FIELD_NUMBER numerical)
        {
            // The default is the member name in upper case, e.g. Speed gives "SPEED" and Power
            // gives "POWER". The switch below overrides only the members it lists.
            var dataType = numerical.ToString().ToUpper();

            // For Compatibility
            switch (numerical)
            {
                // ClockTime becomes "CLOCK" rather than the default "CLOCKTIME".
                case DATA_FIELD_NUMBER.ClockTime:
                    dataType = "CLOCK";
                    break;

                case DATA_FIELD_NUMBER.Calories:
                    dataType = "CALORIES_OUT";
                    break;

                case DATA_FIELD_NUMBER.TrainingTimer:
                    dataType = "TRAINING_TIMER";
                    break;

                case DATA_FIELD_NUMBER.PowerTraining:
                    dataType = "POWER_TRAINING";
                    break;

                // PowerBalance maps to "POWER", the same string Power gets by default, so the two
                // compare as one item.
                case DATA_FIELD_NUMBER.PowerBalance:
                    dataType = "POWER";
                    break;

                // TorqueL, PedalingL and PedalingLEfficiency all give "PEDALING_L". TorqueR and
                // the R pedaling fields likewise share "PEDALING_R", and the LR fields share
                // "PEDALING_LR".
                case DATA_FIELD_NUMBER.TorqueL:
                    dataType = "PEDALING_L";
                    break;

                case DATA_FIELD_NUMBER.TorqueR:
                    dataType = "PEDALING_R";
                    break;

                case DATA_FIELD_NUMBER.TorqueLR:
                    dataType = "PEDALING_LR";
                    break;

                case DATA_FIELD_NUMBER.TorqueEffectiveness:
                    dataType = "TORQUE_EFFECT";
                    break;

                case DATA_FIELD_NUMBER.PedalingL:
                    dataType = "PEDALING_L";
                    break;

                case DATA_FIELD_NUMBER.PedalingLEfficiency:
                    dataType = "PEDALING_L";
                    break;

                case DATA_FIELD_NUMBER.PedalingR:
                    dataType = "PEDALING_R";
                    break;

                case DATA_FIELD_NUMBER.PedalingREfficiency:
                    dataType = "PEDALING_R";
                    break;

                case DATA_FIELD_NUMBER.PedalingLR:
                    dataType = "PEDALING_LR";
                    break;

                case DATA_FIELD_NUMBER.PedalingLRBalance:
                    dataType = "PEDALING_LR";
                    break;

                case DATA_FIELD_NUMBER.PedalingLREfficiency:
                    dataType = "PEDALING_LR";
                    break;

                case DATA_FIELD_NUMBER.AtmospherePressure:
                    dataType = "ATMOSPHERE";
                    break;

                // LapCount is grouped under "GENERAL" instead of "LAPCOUNT".
                case DATA_FIELD_NUMBER.LapCount:
                    dataType = "GENERAL";
                    break;

                // Gear maps to "DI2", so any check on this string looks for "DI2", not "GEAR".
                case DATA_FIELD_NUMBER.Gear:
                    dataType = "DI2";
                    break;

                case DATA_FIELD_NUMBER.RoadSurface:
                    dataType = "ROAD_SURFACE";
                    break;

                case DATA_FIELD_NUMBER.LivePartner:
                    dataType = "LIVE_PARTNER";
                    break;

                case DATA_FIELD_NUMBER.LiveSegment:
                    dataType = "LIVE_SEGMENT";
                    break;
                
                case DATA_FIELD_NUMBER.WindInfo:
                    dataType = "WIND_INFO";
                    break;

                // "CdA" in upper case is already "CDA", so this case returns the same value as the
                // default path.
                case DATA_FIELD_NUMBER.CdA:
                    dataType = "CDA";
                    break;
            }

            // Members without a case fall through with the upper-cased name from the first step.
            return dataType;
        }

        /// <summary>
        /// アイテム毎の同一文字列チェック用の文字列に変換する
        /// </summary>
        public static string ToGraphType(this DATA_FIELD_GRAPH graph)
        {
            // For Compatibility
            if (graph == DATA_FIELD_GRAPH.LiveSegment)
            {
                // LiveSegment returns "Segment". Every other graph returns its member name
                // unchanged and not upper-cased, unlike ToNdataType.
                return "Segment";
            }

            return graph.ToString();
        }

        /// <summary>
        /// アイテムIDを日本語に変換する
        /// </summary>
        public static string ToText(this DATA_FIELD_NUMBER dataFieldNumber)
        {
            // Each listed member returns its own AppResources string, so the label follows the
            // resource culture in use. A member added to the enum without a case here shows as an
            // empty label.
            switch (dataFieldNumber)
            {
                case DATA_FIELD_NUMBER.Date:
                    return AppResources.Date;

                case DATA_FIELD_NUMBER.ClockTime:
                    return AppResources.ClockTime;

                case DATA_FIELD_NUMBER.Timer:
                    return AppResources.Timer;

                case DATA_FIELD_NUMBER.Distance:
                    return AppResources.Distance;

                case DATA_FIELD_NUMBER.Speed:
                    return AppResources.Sokudo;

                case DATA_FIELD_NUMBER.Cadence:
                    return AppResources.Cadence;

                case DATA_FIELD_NUMBER.HeartRate:
                    return AppResources.Shinpakusu;

                case DATA_FIELD_NUMBER.Calories:
                    return AppResources.Calories;

                case DATA_FIELD_NUMBER.TrainingTimer:
                    return AppResources.TrainingTimer;

                case DATA_FIELD_NUMBER.PowerTraining:
                    return AppResources.PowerTraining;

                case DATA_FIELD_NUMBER.Power:
                    return AppResources.Power;

                case DATA_FIELD_NUMBER.PowerBalance:
                    return AppResources.PowerBalance;

                case DATA_FIELD_NUMBER.TorqueL:
                    return AppResources.TorqueL;

                case DATA_FIELD_NUMBER.TorqueR:
                    return AppResources.TorqueR;

                case DATA_FIELD_NUMBER.TorqueLR:
                    return AppResources.TorqueLR;

                case DATA_FIELD_NUMBER.TorqueEffectiveness:
                    return AppResources.TorqueEffectiveness;

                case DATA_FIELD_NUMBER.PedalingL:
                    return AppResources.PedalingL;

                case DATA_FIELD_NUMBER.PedalingLEfficiency:
                    return AppResources.EfficiencyL;

                case DATA_FIELD_NUMBER.PedalingR:
                    return AppResources.PedalingR;

                case DATA_FIELD_NUMBER.PedalingREfficiency:
                    return AppResources.EfficiencyR;

                case DATA_FIELD_NUMBER.PedalingLR:
                    return AppResources.PedalingLR;

                case DATA_FIELD_NUMBER.PedalingLRBalance:
                    return AppResources.PedalingLRBalance;

                case DATA_FIELD_NUMBER.PedalingLREfficiency:
                    return AppResources.EfficiencyLR;

                case DATA_FIELD_NUMBER.Temperature:
                    return AppResources.Temperature;

                case DATA_FIELD_NUMBER.AtmospherePressure:
                    return AppResources.Atmosphere;

                case DATA_FIELD_NUMBER.Altitude:
                    return AppResources.Altitude;

                case DATA_FIELD_NUMBER.Grade:
                    return AppResources.Grade;

                case DATA_FIELD_NUMBER.LapCount:
                    return AppResources.LapCount;

                case DATA_FIELD_NUMBER.GPS:
                    return AppResources.GPS;

                case DATA_FIELD_NUMBER.Gear:
                    return AppResources.Gear;

                case DATA_FIELD_NUMBER.Battery:
                    return AppResources.Battery;

                case DATA_FIELD_NUMBER.RoadSurface:
                    return AppResources.RoadSurface;

                case DATA_FIELD_NUMBER.LivePartner:
                    return AppResources.LivePartner;

                case DATA_FIELD_NUMBER.Course:
                    return AppResources.Course;

                case DATA_FIELD_NUMBER.LiveSegment:
                    return AppResources.LiveSegment;

                case DATA_FIELD_NUMBER.WindInfo:
                    return AppResources.WindInformation;
                
                case DATA_FIELD_NUMBER.CdA:
                    return AppResources.CdA;

                // INVALID and any unlisted member yield an empty string rather than throwing, so
                // callers must treat "" as having no label.
                case DATA_FIELD_NUMBER.INVALID:
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Mode numbers only have meaning together with the field, because sets for different
        /// fields overlap; Power and PedalingL both contain 0–5. A new HashSet is built on every
        /// call, so a caller may change the result without affecting later calls.
        /// </summary>
        public static ISet<int> ToDataModeSet(this DATA_FIELD_NUMBER dataFieldNumber)
        {
            switch (dataFieldNumber)
            {
                case DATA_FIELD_NUMBER.Power:
                    // Power takes 0–7, 12 and 13, and PowerBalance takes the 8–11 gap. Together
                    // the two fields cover 0–13 with no overlap.
                    return new HashSet<int> { 0, 1, 2, 3, 4, 5, 6, 7, 12, 13 };

                case DATA_FIELD_NUMBER.PowerBalance:
                    return new HashSet<int> { 8, 9, 10, 11 };

                // Left and right torque share one set, so this method cannot tell the side apart;
                // the field itself carries the side.
                case DATA_FIELD_NUMBER.TorqueL:
                case DATA_FIELD_NUMBER.TorqueR:
                    return new HashSet<int> { 16, 17, 18, 19, 20, 21, 22, 23 };

                case DATA_FIELD_NUMBER.TorqueLR:
                    return new HashSet<int> { 24, 25, 26, 27, 28, 29, 30, 31 };

                // PedalingL/R take 0–5, 14 and 15, and the efficiency variants take 6–13. Together
                // they cover 0–15 disjointly, and TorqueL/R add 16–23.
                case DATA_FIELD_NUMBER.PedalingL:
                case DATA_FIELD_NUMBER.PedalingR:
                    return new HashSet<int> { 0, 1, 2, 3, 4, 5, 14, 15 };

                case DATA_FIELD_NUMBER.PedalingLEfficiency:
                case DATA_FIELD_NUMBER.PedalingREfficiency:
                    return new HashSet<int> { 6, 7, 8, 9, 10, 11, 12, 13 };

                // PedalingLR (0–7, 20, 21, 37–39), PedalingLRBalance (16–19, 23),
                // PedalingLREfficiency (8–15, 22, 32–36) and TorqueLR (24–31) split 0–39 with no
                // number used twice.
                case DATA_FIELD_NUMBER.PedalingLR:
                    return new HashSet<int> { 0, 1, 2, 3, 4, 5, 6, 7, 20, 21, 37, 38, 39 };

                case DATA_FIELD_NUMBER.PedalingLRBalance:
                    return new HashSet<int> { 16, 17, 18, 19, 23 };

                case DATA_FIELD_NUMBER.PedalingLREfficiency:
                    return new HashSet<int> { 8, 9, 10, 11, 12, 13, 14, 15, 22, 32, 33, 34, 35, 36 };

                // Fields with no modes get a fresh empty set, never null, so callers can test
                // Count or Contains directly.
                default:
                    return new HashSet<int>();
            }
        }

        /// <summary>
        /// グラフアイテムIDを日本語に返還する
        /// </summary>
        public static string ToText(this DATA_FIELD_GRAPH dataFieldGraph)
        {
            // The graph labels reuse some resources used for field labels. Course, LiveSegment and
            // CdA return the same text here as their DATA_FIELD_NUMBER counterparts.
            switch (dataFieldGraph)
            {
                case DATA_FIELD_GRAPH.PedalingChart:
                    return AppResources.PedalingChart;

                case DATA_FIELD_GRAPH.GearChart:
                    return AppResources.GearChart;

                case DATA_FIELD_GRAPH.Training:
                    return AppResources.Training;

                case DATA_FIELD_GRAPH.TSS:
                    return AppResources.TSS;

                case DATA_FIELD_GRAPH.MMP:
                    return AppResources.MMP;

                case DATA_FIELD_GRAPH.Intensity:
                    return AppResources.Intensity;

                case DATA_FIELD_GRAPH.Level:
                    return AppResources.Level;

                case DATA_FIELD_GRAPH.Balance:
                    return AppResources.Balance;

                case DATA_FIELD_GRAPH.Efficiency:
                    return AppResources.Efficiency;

                case DATA_FIELD_GRAPH.Course:
                    return AppResources.Course;

                case DATA_FIELD_GRAPH.Profile:
                    return AppResources.Profile;

                case DATA_FIELD_GRAPH.Partner:
                    return AppResources.Partner;

                case DATA_FIELD_GRAPH.CueSheet:
                    return AppResources.CueSheet;

                case DATA_FIELD_GRAPH.LiveSegment:
                    return AppResources.LiveSegment;

                case DATA_FIELD_GRAPH.SegmentProfile:
                    return AppResources.SegmentProfile;

                case DATA_FIELD_GRAPH.LapList:
                    return AppResources.LapList;

                case DATA_FIELD_GRAPH.CdA:
                    return AppResources.CdA;

                // Unlisted graphs return an empty string, matching the field overload.
                default:
                    return string.Empty;
            }
        }
    }
}

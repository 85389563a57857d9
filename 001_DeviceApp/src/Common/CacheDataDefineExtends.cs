using CacheDataProvider;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace DeviceApp.Common
{
	/// <summary>
	/// Extension methods that turn cache-layer enums into localized display strings. Most methods
	/// return Resource.AppResources.Empty for values they do not handle, instead of throwing.
	/// </summary>
	public static class CacheDataDefineExtends
	{
		/// <summary>
		/// The wording for CYCLO_COMPUTER and VIRTUAL_CYCLO comes from the power meter and smart
		/// trainer resources.
		/// </summary>
		public static string ToText(this SENSOR_TYPE sensorType)
		{
			switch (sensorType)
			{
				case SENSOR_TYPE.Di2:
					return Resource.AppResources.Di2;
				case SENSOR_TYPE.CYCLO_COMPUTER:
					return Resource.AppResources.CycloDataItemPowerMeter;
				case SENSOR_TYPE.VIRTUAL_CYCLO:
					return Resource.AppResources.SmartTrainer;
				case SENSOR_TYPE.SHIFTING:
					return Resource.AppResources.Shifter;
				case SENSOR_TYPE.PEDALING_MONITOR_RIGHT:
					return Resource.AppResources.PedalingMonitorR;
				case SENSOR_TYPE.PEDALING_MONITOR_LEFT:
					return Resource.AppResources.PedalingMonitorL;
				case SENSOR_TYPE.HEART_RATE:
					return Resource.AppResources.HeartRate;
				case SENSOR_TYPE.SPEED_CADENCE:
					return Resource.AppResources.SpeedAndCadence;
				case SENSOR_TYPE.CADENCE:
					return Resource.AppResources.Cadence;
				case SENSOR_TYPE.SPEED:
					return Resource.AppResources.Speed;
				case SENSOR_TYPE.BIKE_LIGHT:
					return Resource.AppResources.BikeLight;
				default:
					return Resource.AppResources.Empty;
			}
		}

		/// <summary>
		/// Prefixes the connection type, such as ANT or BLE, for sensors that can arrive over
		/// either link. Di2, bike light and the pedaling monitors keep their plain name without a
		/// prefix. A sensor type outside both groups gives Empty here, even if the single-argument
		/// overload has text for it.
		/// </summary>
		public static string ToText(this SENSOR_TYPE sensorType, DEVICE_TYPE deviceType)
		{
			switch (sensorType)
			{
				case SENSOR_TYPE.Di2:
				case SENSOR_TYPE.BIKE_LIGHT:
				case SENSOR_TYPE.PEDALING_MONITOR_RIGHT:
				case SENSOR_TYPE.PEDALING_MONITOR_LEFT:
					return sensorType.ToText();
				case SENSOR_TYPE.CYCLO_COMPUTER:
				case SENSOR_TYPE.VIRTUAL_CYCLO:
				case SENSOR_TYPE.SHIFTING:
				case SENSOR_TYPE.HEART_RATE:
				case SENSOR_TYPE.SPEED_CADENCE:
				case SENSOR_TYPE.CADENCE:
				case SENSOR_TYPE.SPEED:
					// This concatenates with no separator, so any spacing must come from the
					// resource strings themselves.
					return deviceType.ToText() + sensorType.ToText();
				default:
					return Resource.AppResources.Empty;
			}
		}

		public static string ToText(this DEVICE_TYPE deviceType)
		{
			switch (deviceType)
			{
				case DEVICE_TYPE.ANT_DEVICE:
					return Resource.AppResources.ANT;
				case DEVICE_TYPE.BL_DEVICE:
					return Resource.AppResources.BLE;
				default:
					return Resource.AppResources.Empty;
			}
		}

		public static string ToText(this BATTERY_STATUS batteryStatus)
		{
			switch (batteryStatus)
			{
				case BATTERY_STATUS.STATUS_CRITICAL:
					return Resource.AppResources.BattStateCritical;
				case BATTERY_STATUS.STATUS_GOOD:
					return Resource.AppResources.BattStateGood;
				case BATTERY_STATUS.STATUS_LOW:
					return Resource.AppResources.BattStateLow;
				case BATTERY_STATUS.STATUS_NEW:
					return Resource.AppResources.BattStateNew;
				case BATTERY_STATUS.STATUS_OK:
					return Resource.AppResources.BattStateOK;
				case BATTERY_STATUS.STATUS_CHARGING:
					return Resource.AppResources.BattStateCharging;
				default:
					return Resource.AppResources.Empty;
			}
		}

		public static string ToText(this DEVICE_STATUS deviceStatus)
		{
			// SCAN and DEVICE_ERR both show as Searching, so the user sees an error as a retry in
			// progress. NO_CONNECT and any unknown status show as Disable.
			switch (deviceStatus)
			{
				case CacheDataProvider.DEVICE_STATUS.CONNECT:
					return Resource.AppResources.Connected;
				case CacheDataProvider.DEVICE_STATUS.SCAN:
				case CacheDataProvider.DEVICE_STATUS.DEVICE_ERR:
					return Resource.AppResources.Searching;
				case CacheDataProvider.DEVICE_STATUS.NO_CONNECT:
				default:
					return Resource.AppResources.Disable;
			}
		}

		public static string ToText(this PARTNER_TYPE partnerType, int partnerNumber)
		{
			switch (partnerType)
			{
				case PARTNER_TYPE.Coach:
					return Resource.AppResources.Coach;
				default:
					// Any non-coach partner gets its number appended directly to the label, for
					// example Partner plus 2 gives "Partner2". The coach never shows a number.
					return string.Format("{0}{1}", Resource.AppResources.Partner, partnerNumber);
			}
		}

		/// <summary>
		/// This overload returns the partner label without a number, for places where no index is
		/// known.
		/// </summary>
		public static string ToText(this PARTNER_TYPE partnerType)
		{
			switch (partnerType)
			{
				case PARTNER_TYPE.Coach:
					return Resource.AppResources.Coach;
				default:
					return Resource.AppResources.Partner;
			}
		}

		public static string ToText(this COUNTDOWN_TIME countdownTime)
		{
			switch (countdownTime)
			{
				case COUNTDOWN_TIME.COUNTDOWN_3S:
					return Resource.AppResources.TrainingCountdown3s;
				case COUNTDOWN_TIME.COUNTDOWN_5S:
					return Resource.AppResources.TrainingCountdown5s;
				case COUNTDOWN_TIME.COUNTDOWN_10S:
					return Resource.AppResources.TrainingCountdown10s;
				// An unknown countdown value shows the 5 second text instead of Empty, so the
				// picker always displays a valid choice.
				default:
					return Resource.AppResources.TrainingCountdown5s;
			}
		}

		public static IList<string> ToTextList(this IEnumerable<COUNTDOWN_TIME> enumerable)
		{
            // Each ToTextList keeps the order of the input sequence. This lets a picker's selected
            // index map back to the same position in the enum sequence. An empty input gives an
            // empty list, and a null input throws.
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this AUTO_LAP_TYPE autoLapType)
		{
			switch (autoLapType)
			{
				case AUTO_LAP_TYPE.Position:
					return Resource.AppResources.Position;
				case AUTO_LAP_TYPE.Distance:
					return Resource.AppResources.Distance;
				case AUTO_LAP_TYPE.Time:
					return Resource.AppResources.TimeJikan;
				default:
					return Resource.AppResources.Empty;
			}
		}

		public static IList<string> ToTextList(this IEnumerable<AUTO_LAP_TYPE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this REMINDER_INTERVAL reminder)
		{
		    switch (reminder)
		    {
		        case REMINDER_INTERVAL.MESSAGE_10SEC:
		            return Resource.AppResources.Msg_10sec;
		        case REMINDER_INTERVAL.MESSAGE_30SEC:
		            // The 30 and 60 second reminders reuse the generic duration resources, which
		            // the backlight timer also uses.
		            return Resource.AppResources.sec30;
		        case REMINDER_INTERVAL.MESSAGE_60SEC:
		            return Resource.AppResources.min1;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<REMINDER_INTERVAL> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
        }

		public static string ToText(this LOG_INTERVAL logInterval)
		{
		    switch (logInterval)
		    {
		        // Auto is listed first among the logging intervals and returns the shared Auto
		        // resource, which the pedal copy type also uses.
		        case LOG_INTERVAL.LOGGING_INTERVAL_AUTO:
		            return Resource.AppResources.Auto;
		        case LOG_INTERVAL.LOGGING_INTERVAL_1SEC:
		            return Resource.AppResources.Msg_1sec;
		        case LOG_INTERVAL.LOGGING_INTERVAL_3SEC:
		            return Resource.AppResources.Msg_3sec;
		        case LOG_INTERVAL.LOGGING_INTERVAL_5SEC:
		            return Resource.AppResources.Msg_5sec;
		        case LOG_INTERVAL.LOGGING_INTERVAL_10SEC:
		            return Resource.AppResources.Msg_10sec;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<LOG_INTERVAL> enumerable)
		{			
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this CacheDataProvider.MESSAGE_TIME time)
		{
		    switch (time)
		    {
		        case CacheDataProvider.MESSAGE_TIME.DISPLAY_1SEC:
		            return Resource.AppResources.Msg_1sec;
		        case CacheDataProvider.MESSAGE_TIME.DISPLAY_3SEC:
		            return Resource.AppResources.Msg_3sec;
		        case CacheDataProvider.MESSAGE_TIME.DISPLAY_5SEC:
		            return Resource.AppResources.Msg_5sec;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<CacheDataProvider.MESSAGE_TIME> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		/// <summary>
		/// 2D and 3D are fixed strings that are never localized. NO_LOGGING and unknown values show
		/// nothing.
		/// </summary>
		public static string ToText(this GPS_STATUS gps)
		{
		    switch (gps)
		    {
		        case GPS_STATUS.NO_LOGGING:
		            return Resource.AppResources.Empty;
		        case GPS_STATUS.GPS_2D:
		            return "2D";
		        case GPS_STATUS.GPS_3D:
		            return "3D";
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static string ToText(this LANGUAGE language)
		{
		    switch (language)
		    {
		        case LANGUAGE.Chinese:
		            return Resource.AppResources.Chinese;
		        case LANGUAGE.Dutch:
		            return Resource.AppResources.Dutch;
		        case LANGUAGE.English:
		            return Resource.AppResources.English;
		        case LANGUAGE.French:
		            return Resource.AppResources.French;
		        case LANGUAGE.Garmany:
		            return Resource.AppResources.Garmany;
		        case LANGUAGE.Italian:
		            return Resource.AppResources.Italian;
		        case LANGUAGE.Japanese:
		            return Resource.AppResources.Japanese;
		        case LANGUAGE.Spanish:
		            return Resource.AppResources.Spanish;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<LANGUAGE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this DATE_TYPE dateType)
		{
		    switch (dateType)
		    {
		        // Each date type maps to the resource named here. The resource names are used as
		        // they stand.
		        case DATE_TYPE.MMddyyyy:
		            return Resource.AppResources.Msg_Date_Type_ddMMyyyy;
		        case DATE_TYPE.ddMMyyyy:
		            return Resource.AppResources.Msg_Date_Type_MMddyyyy;
		        case DATE_TYPE.yyyyMMdd:
		            return Resource.AppResources.Msg_Date_Type_yyyyMMdd;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<DATE_TYPE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this UNIT_TYPE unitType)
		{
		    switch (unitType)
		    {
		        case UNIT_TYPE.km_kmh_kg_cm:
		            return Resource.AppResources.Units1;
		        case UNIT_TYPE.mile_mph_lb_ft:
		            return Resource.AppResources.Units2;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<UNIT_TYPE> enumerable)
		{
           return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this BACK_LIGHT_TIMER timerType)
		{
		    switch (timerType)
		    {
		        case BACK_LIGHT_TIMER.ON:
		            return Resource.AppResources.ON;
		        case BACK_LIGHT_TIMER.Sec_15:
		            return Resource.AppResources.sec15;
		        case BACK_LIGHT_TIMER.Sec_30:
		            return Resource.AppResources.sec30;
		        case BACK_LIGHT_TIMER.Sec_60:
		            return Resource.AppResources.min1;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<BACK_LIGHT_TIMER> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this SPEED_PRIORITY speedPriority)
		{
		    switch (speedPriority)
		    {
		        case SPEED_PRIORITY.Sensor:
		            return Resource.AppResources.SpeedorSCsensor;
		        // A power meter speed source reuses the CYCLO_COMPUTER sensor label, so the two
		        // texts always stay the same.
		        case SPEED_PRIORITY.PowerMeter:
		            return Resource.AppResources.CycloDataItemPowerMeter;
		        case SPEED_PRIORITY.SmartTrainer:
		            return Resource.AppResources.SmartTrainer;
		        case SPEED_PRIORITY.GPS:
		            return Resource.AppResources.GPSSpeed;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<SPEED_PRIORITY> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this PEDAL_COPY_TYPE pedalCopyType)
		{
		    switch (pedalCopyType)
		    {
		        case PEDAL_COPY_TYPE.PEDAL_AUTO:
		            return Resource.AppResources.Auto;
		        case PEDAL_COPY_TYPE.PEDAL_COPY_L_TO_R:
		            return Resource.AppResources.CopyLtoR;
		        case PEDAL_COPY_TYPE.PEDAL_COPY_R_TO_L:
		            return Resource.AppResources.CopyRtoL;
		        case PEDAL_COPY_TYPE.PEDAL_DISABLE:
		            return Resource.AppResources.Disable;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<PEDAL_COPY_TYPE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this DI2_COMMAND_TYPE di2CommandType)
		{
		    switch (di2CommandType)
		    {
		        case DI2_COMMAND_TYPE.PEDAL_LOG_START_STOP:
		            return Resource.AppResources.LogStartStop;
		        case DI2_COMMAND_TYPE.PEDAL_LAP:
					return Resource.AppResources.Lap;
                case DI2_COMMAND_TYPE.PEDAL_SCROLL_RIGHT:
                    return Resource.AppResources.ScrollRight;
                case DI2_COMMAND_TYPE.PEDAL_SCROLL_LEFT:
                    return Resource.AppResources.ScrollLeft;
                case DI2_COMMAND_TYPE.PEDAL_BACK_LIGHT_R_SINGLE:
		            // For the backlight commands, the text is built from two resources joined by a
		            // single space. Single and long press differ only in the leading verb.
		            return Resource.AppResources.Press + " " + Resource.AppResources.MenuBackButton;
		        case DI2_COMMAND_TYPE.PEDAL_BACK_LIGHT_R_LONG:
		            return Resource.AppResources.PressAndHold + " " + Resource.AppResources.MenuBackButton;
		        case DI2_COMMAND_TYPE.PEDAL_ZERO_OFFSET:
		            return Resource.AppResources.CalibrationStart;
		        case DI2_COMMAND_TYPE.PEDAL_CAPTURE:
		            return Resource.AppResources.Capture;
		        case DI2_COMMAND_TYPE.PEDAL_DISABLE:
		            return Resource.AppResources.Disable;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<DI2_COMMAND_TYPE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this UPLOAD_STATUS uploadStatus)
		{
		    switch (uploadStatus)
		    {
		        case UPLOAD_STATUS.WAITTING:
		            return Resource.AppResources.WaitingToSend;
		        case UPLOAD_STATUS.UPLOADING:
		            return Resource.AppResources.Sending;
		        case UPLOAD_STATUS.SUCCESS:
		            return Resource.AppResources.Sent;
		        case UPLOAD_STATUS.FAIL:
		            return Resource.AppResources.Failure;
		        case UPLOAD_STATUS.NG:
		            return Resource.AppResources.InvalidFile;
		        case UPLOAD_STATUS.LOGIN_FAIL:
		            return Resource.AppResources.LoginFailed;
		        case UPLOAD_STATUS.OFFLINE:
		            return Resource.AppResources.Offline;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static string ToText(this AVERAGE_TYPE averageType)
		{
		    switch (averageType)
		    {
		        case AVERAGE_TYPE.WITH_ZERO:
		            return Resource.AppResources.WithZero;
		        case AVERAGE_TYPE.EXCEPT_ZERO:
		            return Resource.AppResources.WithoutZero;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<AVERAGE_TYPE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this GENDER gender)
		{
		    switch (gender)
		    {
		        case GENDER.OTHER:
		            return Resource.AppResources.NA;
		        case GENDER.FEMALE:
		            return Resource.AppResources.Female;
		        case GENDER.MALE:
		            return Resource.AppResources.Male;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<GENDER> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this AUTO_LIGHT_TYPE autoLightType)
		{
		    switch (autoLightType)
		    {
		        case AUTO_LIGHT_TYPE.LOGGING_INTERLOCKING:
		            return Resource.AppResources.LoggingInterlocking;
		        case AUTO_LIGHT_TYPE.CYCOM_INTERLOCKING:
		            return Resource.AppResources.CycomInterlocking;
                // OFF has no label and shows as Empty, the same as an unknown value.
                case AUTO_LIGHT_TYPE.OFF:
                default:
		            return Resource.AppResources.Empty;
		    }
		}

		public static IList<string> ToTextList(this IEnumerable<AUTO_LIGHT_TYPE> enumerable)
		{
            return enumerable.Select(x => x.ToText()).ToList();
		}

		public static string ToText(this LIGHT_TYPE lightType)
		{
		    switch (lightType)
		    {
		        case LIGHT_TYPE.HeadLight:
		            return Resource.AppResources.Headlight;
		        case LIGHT_TYPE.TailLight:
		            return Resource.AppResources.Taillight;
		        case LIGHT_TYPE.BrakeLight:
		            // BrakeLight uses the SignalLight resource.
		            return Resource.AppResources.SignalLight;
		        case LIGHT_TYPE.LeftTurnLight:
		            return Resource.AppResources.LeftSignalLight;
		        case LIGHT_TYPE.RightTurnLight:
		            return Resource.AppResources.RightSignalLight;
		        case LIGHT_TYPE.OtherLight:
		            return Resource.AppResources.Other;
		        default:
		            return Resource.AppResources.Empty;
		    }
		}

	    /// <summary>
	    /// Builds the label for a light-up mode relative to the modes the connected light reports.
	    /// A null availableModeList throws. The same mode can get a different label on lights with
	    /// different mode lists.
	    /// </summary>
	    public static string ToOptimizedText(this LIGHT_UP_MODE lightUpMode, IList<LIGHT_UP_MODE> availableModeList)
	    {
            // A mode the light does not offer always yields Empty. This check also guarantees that
            // the IndexOf lookups below find the mode, so they never return -1 for a listed mode.
            if (!availableModeList.Contains(lightUpMode))
                return Resource.AppResources.Empty;

	        switch (lightUpMode)
	        {
	            case LIGHT_UP_MODE.OFF:
	                return Resource.AppResources.OFF;
	            case LIGHT_UP_MODE.AUTO:
	                return Resource.AppResources.Auto;
	            case LIGHT_UP_MODE.RANDOM_FLASH:
	                return Resource.AppResources.RandomFlash;
	            case LIGHT_UP_MODE.LEFT_TURN_SELF_CANCEL:
	                return Resource.AppResources.TurnSignalLeftSelfCancelling;
	            case LIGHT_UP_MODE.LEFT_TURN_ON:
	                return Resource.AppResources.TurnSignalLeftOngoing;
	            case LIGHT_UP_MODE.RIGHT_TURN_SELF_CANCEL:
	                return Resource.AppResources.TurnSignalRightSelfCancelling;
	            case LIGHT_UP_MODE.RIGHT_TURN_ON:
	                return Resource.AppResources.TurnSignalRightOngoing;
	            case LIGHT_UP_MODE.EMERGENCY_LAMP_1:
	                return Resource.AppResources.HazardLight;
	            case LIGHT_UP_MODE.LIGHTING_1:
	            case LIGHT_UP_MODE.LIGHTING_2:
	            case LIGHT_UP_MODE.LIGHTING_3:
	            case LIGHT_UP_MODE.LIGHTING_4:
	            case LIGHT_UP_MODE.LIGHTING_5:
	                // Number the lighting modes by their position among the available lighting
	                // modes rather than by their enum value. For example, with an available list
	                // of OFF, LIGHTING_2, LIGHTING_4 and FLASH_2, LIGHTING_4 is at index 1 and
	                // shows as LightUp2. This keeps the labels gap-free for lights that support
	                // only some levels. The range test assumes LIGHTING_1 through LIGHTING_5 sit
	                // next to each other in the enum, so any value placed between them would shift
	                // the numbering.
	                var lightUpIndex = availableModeList.Where(mode => LIGHT_UP_MODE.LIGHTING_1 <= mode && mode <= LIGHT_UP_MODE.LIGHTING_5).IndexOf(lightUpMode);
	                // Index 0 through 4 map to LightUp1 through LightUp5. Any other index falls
	                // back to Empty, which also covers a duplicate entry that IndexOf resolves to
	                // its first occurrence.
	                switch (lightUpIndex)
	                {
	                    case 0:
	                        return Resource.AppResources.LightUp1;
	                    case 1:
	                        return Resource.AppResources.LightUp2;
	                    case 2:
	                        return Resource.AppResources.LightUp3;
	                    case 3:
	                        return Resource.AppResources.LightUp4;
	                    case 4:
	                        return Resource.AppResources.LightUp5;
	                    default:
	                        return Resource.AppResources.Empty;
	                }
	            case LIGHT_UP_MODE.FLASH_1:
	            case LIGHT_UP_MODE.FLASH_2:
	                // This uses the same positional numbering as the lighting modes. If FLASH_2 is
	                // the only flash mode available, it is labelled Flash1.
	                var flashIndex = availableModeList.Where(mode => LIGHT_UP_MODE.FLASH_1 <= mode && mode <= LIGHT_UP_MODE.FLASH_2).IndexOf(lightUpMode);
	                switch (flashIndex)
	                {
	                    case 0:
	                        return Resource.AppResources.Flash1;
	                    case 1:
	                        return Resource.AppResources.Flash2;
	                    default:
	                        return Resource.AppResources.Empty;
	                }
	            case LIGHT_UP_MODE.CUSTOM_1:
	            case LIGHT_UP_MODE.CUSTOM_2:
	            case LIGHT_UP_MODE.CUSTOM_3:
	            case LIGHT_UP_MODE.CUSTOM_4:
	            case LIGHT_UP_MODE.CUSTOM_5:
	            case LIGHT_UP_MODE.CUSTOM_6:
	            case LIGHT_UP_MODE.CUSTOM_7:
	            case LIGHT_UP_MODE.CUSTOM_8:
                case LIGHT_UP_MODE.CUSTOM_9:
                case LIGHT_UP_MODE.CUSTOM_10:
                case LIGHT_UP_MODE.CUSTOM_11:
                case LIGHT_UP_MODE.CUSTOM_12:
                case LIGHT_UP_MODE.CUSTOM_13:
                case LIGHT_UP_MODE.CUSTOM_14:
                case LIGHT_UP_MODE.CUSTOM_15:
                case LIGHT_UP_MODE.CUSTOM_16:
                    // The label number comes from the enum name itself, so CUSTOM_12 becomes "12".
                    // Renaming these members changes the text shown to the user.
                    var enumName = Enum.GetName(typeof(LIGHT_UP_MODE), lightUpMode).Replace("CUSTOM_", "");
	                // CustomLight is a format string whose {0} receives the number taken from the
	                // enum name.
	                return String.Format(Resource.AppResources.CustomLight, enumName);
	            default:
	                return Resource.AppResources.Empty;
	        }
	    }

	    /// <summary>
	    /// Returns a model name only for pairings that are shown here. For PM930, the left pedaling
	    /// monitor gets the L name and any other sensor type gets the R name. PW530L gets a name
	    /// only on the left side. Everything else gives string.Empty, not the Empty resource.
	    /// </summary>
	    public static string ToModelName(this PMS_MODEL pmsModel, SENSOR_TYPE type)
		{
		    switch (pmsModel)
		    {
		        case PMS_MODEL.PM930:
		            return type == SENSOR_TYPE.PEDALING_MONITOR_LEFT ?
                        Resource.AppResources.SGY_PM930L : Resource.AppResources.SGY_PM930R;
		        case PMS_MODEL.PW530L:
		            return type == SENSOR_TYPE.PEDALING_MONITOR_LEFT ? Resource.AppResources.SGY_PW530L : string.Empty;
		        default:
		            return string.Empty;
		    }
		}

        /// <summary>
        /// An unknown direction gives string.Empty rather than the Empty resource.
        /// </summary>
        public static string ToText(this DIRECTION direction)
        {
            switch (direction)
            {
                case DIRECTION.NORTH:
                    return Resource.AppResources.North;
                case DIRECTION.NORTH_EAST:
                    return Resource.AppResources.Northeast;
                case DIRECTION.EAST:
                    return Resource.AppResources.East;
                case DIRECTION.SOUTH_EAST:
                    return Resource.AppResources.Southeast;
                case DIRECTION.SOUTH:
                    return Resource.AppResources.South;
                case DIRECTION.SOUTH_WEST:
                    return Resource.AppResources.Southwest;
                case DIRECTION.WEST:
                    return Resource.AppResources.West;
                case DIRECTION.NORTH_WEST:
                    return Resource.AppResources.Northwest;
                default:
                    return string.Empty;
            }
        }

        public static string ToText(this ANCS_DISPLAY_TIME ancsDisplayTime)
        {
            switch (ancsDisplayTime)
            {
                // No display time shows the DashDash resource instead of a blank. An unknown value
                // gives string.Empty.
                case ANCS_DISPLAY_TIME.ANCS_DISP_NONE:
                    return Resource.AppResources.DashDash;
                case ANCS_DISPLAY_TIME.ANCS_DISP_3SEC:
                    return Resource.AppResources.Msg_3sec;
                case ANCS_DISPLAY_TIME.ANCS_DISP_5SEC:
                    return Resource.AppResources.Msg_5sec;
                case ANCS_DISPLAY_TIME.ANCS_DISP_10SEC:
                    return Resource.AppResources.Msg_10sec;
                default:
                    return string.Empty;
            }
        }
	}
}
